/// <summary>
/// Describes how one sound should play: file name, type, duration, delay and looping. The chained
/// setters each change one field and return the same object, so calls can be strung together after
/// the constructor.
/// </summary>
[System.Serializable]
public class AudioParms {
	public string name = string.Empty;
	public AudioType type;
	[UnityEngine.TooltipAttribute("0表示播放时间为AudioClip的长度")]
	public float duration;
	public float delay;
	public bool loop;

	public AudioParms() {
		
	}
	public AudioParms(string name) {
		this.name = name;
	}
	public AudioParms Type(AudioType type) {
		this.type = type;
		return this;
	}
	public AudioParms Duration(float duration) {
		this.duration = duration;
		return this;
	}
	public AudioParms Delay(float delay) {
		this.delay = delay;
		return this;
	}
	public AudioParms Loop() {
		this.loop = true;
		return this;
	}
}
