/*
 * Holds audio and vibration preferences as static properties backed by PlayerPrefs. Each getter
 * loads its value on first read, using -1 as the not-yet-loaded marker, and caches it. Each setter
 * ignores unchanged values, then writes and saves at once. The audio setters also raise an event
 * carrying the effective level.
 */
using UnityEngine;

public static class Settings
{
	/// <summary>
	/// These are the fallback levels when no stored key exists. SettingsPanel also restores them
	/// when unmuting near silence.
	/// </summary>
	public const float defaultSound = 0.8f;
	public const float defaultMusic = 0.4f;

	private static float mSound = -1f;
	private static int mSoundOff = -1;
	private static float mMusic = -1f;
	private static int mMusicOff = -1;
	private static int mVibrate = -1;

	public static float sound
	{
		get
		{
			if (mSound == -1f)
			{
				mSound = PlayerPrefs.HasKey("sound") ? PlayerPrefs.GetFloat("sound") : defaultSound;
			}
			// While muted the effective level is 0, but the stored level is kept for unmuting.
			return soundOff ? 0f : mSound;
		}
		set
		{
			value = Mathf.Clamp01(value);
			// Clamping keeps values in 0..1, so the -1 marker can't be stored. A zero is never
			// saved; silence is expressed through soundOff instead.
			if (mSound == value || value == 0) return;
			mSound = value;
			PlayerPrefs.SetFloat("sound", mSound);
			PlayerPrefs.Save();
			EventCenter.Invoke("AudioSoundVoice", sound);
		}
	}

	public static bool soundOff
	{
		get
		{
			if (mSoundOff == -1)
			{
				mSoundOff = PlayerPrefs.HasKey("soundOff") ? PlayerPrefs.GetInt("soundOff") : 0;
			}
			return mSoundOff != 0;
		}
		set
		{
			if (soundOff == value) return;
			mSoundOff = value ? 1 : 0;
			PlayerPrefs.SetInt("soundOff", mSoundOff);
			PlayerPrefs.Save();
			EventCenter.Invoke("AudioSoundVoice", sound);
		}
	}

	public static float music
	{
		get
		{
			if (mMusic == -1f)
			{
				mMusic = PlayerPrefs.HasKey("music") ? PlayerPrefs.GetFloat("music") : defaultMusic;
			}
			return musicOff ? 0f : mMusic;
		}
		set
		{
			value = Mathf.Clamp01(value);
			if (mMusic == value || value == 0) return;
			mMusic = value;
			PlayerPrefs.SetFloat("music", mMusic);
			PlayerPrefs.Save();
			EventCenter.Invoke("AudioMusicVoice", music);
		}
	}

	public static bool musicOff
	{
		get
		{
			if (mMusicOff == -1)
			{
				mMusicOff = PlayerPrefs.HasKey("musicOff") ? PlayerPrefs.GetInt("musicOff") : 0;
			}
			return mMusicOff != 0;
		}
		set
		{
			if (musicOff == value) return;
			mMusicOff = value ? 1 : 0;
			PlayerPrefs.SetInt("musicOff", mMusicOff);
			PlayerPrefs.Save();
			EventCenter.Invoke("AudioMusicVoice", music);
		}
	}

	public static bool vibrate
	{
		get
		{
			if (mVibrate == -1)
			{
				// Vibration defaults to on when no key is stored.
				mVibrate = PlayerPrefs.HasKey("vibrate") ? PlayerPrefs.GetInt("vibrate") : 1;
			}
			return mVibrate != 0;
		}
		set
		{
			if (vibrate == value) return;
			mVibrate = value ? 1 : 0;
			PlayerPrefs.SetInt("vibrate", mVibrate);
			PlayerPrefs.Save();
		}
	}
}
