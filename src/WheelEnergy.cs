/*
 * Shows the wheel's energy as a count, an extra-spins label and a UV-scrolled bar, and runs the
 * one-second countdown to the next refill. AddEnergy events carry a Hashtable into AddEnergy and
 * then _EnergyAni, which writes Global.wheelData.energy, starts or stops the EnergyCutDown
 * coroutine, refreshes the texts and animates the bar. When the countdown runs out, EnergyExchange
 * asks the server, and its reply feeds _EnergyAni again. isEnergyCutDownRunning mirrors whether
 * that coroutine is active and sets the next-spins label's visibility.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class WheelEnergy : MonoBehaviour
{
	[SerializeField] private Text energy;
	[SerializeField] private Text extra;
	[SerializeField] private Text nextTime;
	private bool isEnergyCutDownRunning = false;

	private GameObject _nextSpins;
	private GameObject nextSpins{
		get{
			if(_nextSpins == null){
				_nextSpins = transform.FindChild("Container/ExtraText/nextTime").gameObject;
			}
			return _nextSpins;
		}
	}

	private GameObject _extraEnergy;
	private GameObject extraEnergy{
		get{
			if(_extraEnergy == null){
				_extraEnergy = transform.FindChild("Container/ExtraText/ExtraSpins").gameObject;
			}
			return _extraEnergy;
		}
	}

	// Use this for initialization
	void Start(){
		_Init();
	}

	/// <summary>
	/// Listeners added here are removed in OnDisable, so an inactive instance receives no events.
	/// </summary>
	void OnEnable(){
		EventCenter.AddListener("AddEnergy", OnAddEnergy);
#pragma warning disable
		EventCenter.AddListener("NewbieGuideFinish", OnNewGuideFinish);
#pragma warning restore
	}

	void OnDisable(){
		EventCenter.RemoveListener("AddEnergy", OnAddEnergy);
#pragma warning disable
		EventCenter.RemoveListener("NewbieGuideFinish", OnNewGuideFinish);
#pragma warning restore
	}

#pragma warning disable
	/// <summary>
	/// Re-sends the current energy as an AddEnergy event; the amount is unchanged, so no sound
	/// plays, but _EnergyAni re-decides the countdown and label visibility under the current guide
	/// value.
	/// </summary>
	void OnNewGuideFinish(object o){
		EventCenter.Invoke("AddEnergy", Utils.Hash(
			"energy", Global.wheelData.energy, "noeffect", 1
		));
	}
#pragma warning restore

	void OnAddEnergy(object args){
		StartCoroutine(AddEnergy(args));
	}

	/// <summary>
	/// Reads optional keys: delay as a boxed float, and nextTili, energy and effect as boxed ints;
	/// any other boxed type makes the cast throw. With effect present, the new value goes to
	/// AddEnergyEffect listeners instead of being applied here.
	/// </summary>
	IEnumerator AddEnergy(object args){
		Hashtable ht = (Hashtable)args;
		if (ht.ContainsKey ("delay")) {
			yield return new WaitForSeconds((float)ht["delay"]);
		}
		if (ht.ContainsKey ("nextTili")) {
			Global.wheelData.nextEnergyTime = (int)ht ["nextTili"];
		}
		if (ht.ContainsKey ("energy")) {
			if((int)ht["energy"] > Global.wheelData.energy){
				AudioPlayer.Play("TiliAugment.mp3");
			}
			if(ht.ContainsKey("effect")){
				EventCenter.Invoke("AddEnergyEffect",Utils.Hash(
					"tmpEnergy", (int)ht ["energy"],
					"stype", "tili",
					"value", (int)ht ["energy"],
					"effect", (int)ht["effect"]
					)
				);
			}else{
				_EnergyAni(Global.wheelData.energy, (int)ht["energy"], true);
			}
		}
	}

	void _Init(){
		UpdateEnergyText();
		_EnergyAni(0,Global.wheelData.energy, false);
	}

	void UpdateEnergyText(){
		Hashtable p = new Hashtable();
		// Shows the count capped at the maximum, e.g. energy 12 with max 10 gives 10/10, and the
		// extra label below reports the surplus 2.
		p["energy"] = Mathf.Min(Global.wheelData.energy, Global.wheelData.maxTili) + "/" + Global.wheelData.maxTili;
		energy.text = (string)p["energy"];

		if(Global.wheelData.energy > Global.wheelData.maxTili){
			p["extra"] = string.Format(Language.GetText("Wheel.addExtra"), Global.wheelData.energy - Global.wheelData.maxTili);
			extra.text = (string)p["extra"];
		}
		// During the guide this replaces the surplus text set above.
		if(Global.userData.guide > 0){
			extra.text = Language.GetText("UI.shop.SPINS");
		}
	}

	/// <summary>
	/// Builds h:mm:ss from the seconds left, dropping empty leading units; e.g. 3725 gives
	/// 01:02:05, 125 gives 2:05, 5 gives 05 and 0 gives an empty string.
	/// </summary>
	public string formatNextTime(){
		string extraTime = string.Empty;

		int hoursCount = Mathf.FloorToInt(Global.wheelData.nextEnergyTime/3600);
		if(hoursCount > 0){
			extraTime += string.Format("{0:00}:", hoursCount);
		}

		int minutesCount = Mathf.FloorToInt(Global.wheelData.nextEnergyTime/60)%60;
		if(hoursCount > 0 || minutesCount > 0){
			extraTime += string.Format(hoursCount > 0 ? "{0:00}:" : "{0}:", minutesCount);
		}

		int secondsCount = Global.wheelData.nextEnergyTime%60;
		if(extraTime.Length > 0 || secondsCount > 0){
			extraTime += string.Format("{0:00}", secondsCount);
		}
		return extraTime;
	}

	IEnumerator EnergyCutDown(){

		nextTime.gameObject.SetActive(true);
		isEnergyCutDownRunning = true;
		Hashtable p = new Hashtable();
		string lanTpl = Language.GetText("Wheel.cutdown");
		bool isTimeExchange = false;
		// Decrements before testing, so a value of 5 shows 4, 3, 2, 1 a second apart and exits on
		// reaching 0.
		while(--Global.wheelData.nextEnergyTime > 0){
			p["nextTiliTime"] = string.Format(lanTpl,
				Global.wheelData.recover, formatNextTime());
			nextTime.text = (string)p["nextTiliTime"];
			yield return new WaitForSeconds(1f);

			// Checked after the wait, so the exchange follows only when the count reached 1 inside
			// this loop; a coroutine stopped by _EnergyAni never gets past the loop.
			if(Global.wheelData.nextEnergyTime == 1){
				isTimeExchange = true;
			}
		}
		isEnergyCutDownRunning = false;
		nextTime.gameObject.SetActive(false);

		if(isTimeExchange){
			EnergyExchange();
		}
	}

	void EnergyExchange(){
		// On ret 0, a positive data.time becomes the new countdown length and data.tili becomes
		// the new energy; any other ret changes nothing.
		HTTP.Submit("zhuanpan/exchange", null, delegate(JsonData ret){
			int retCode = JsonUtils.GetInt(ret, "ret", int.MinValue);
			if (retCode == 0) {
				JsonData data = JsonUtils.GetJson(ret, "data");
				int nextTime = JsonUtils.GetInt(data, "time", 0);
				if(nextTime > 0){
					Global.wheelData.nextEnergyTime = Global.wheelData.nextEnergyTime = nextTime;
				}
				_EnergyAni(Global.wheelData.energy,JsonUtils.GetInt(ret["data"], "tili", 0));
			}
		});
	}

	/// <summary>
	/// Writes the new energy first, then picks one branch. Exactly full stops the countdown and
	/// shows the full text. Above full stops only a running countdown. Below full starts one
	/// outside the guide, using 3600 seconds when no time is left.
	/// </summary>
	void _EnergyAni(int from, int to, bool showEnergyEffect = false){
		Global.wheelData.energy = to;//回复体力
		if(to == Global.wheelData.maxTili){
			extraEnergy.SetActive(true);
			extra.text = Language.GetText("Wheel.energyFull");
			isEnergyCutDownRunning = false;
			StopCoroutine("EnergyCutDown");
		}else if(to >= Global.wheelData.maxTili && isEnergyCutDownRunning){
			StopCoroutine("EnergyCutDown");
			isEnergyCutDownRunning = false;
		}else if(to < Global.wheelData.maxTili && !isEnergyCutDownRunning && Global.userData.guide == 0){
			if(Global.wheelData.nextEnergyTime <= 0){
				Global.wheelData.nextEnergyTime = 60*60;
			}
			StartCoroutine("EnergyCutDown");
			isEnergyCutDownRunning = true;
		}

		nextSpins.SetActive(isEnergyCutDownRunning);
		extraEnergy.SetActive(to >= Global.wheelData.maxTili || Global.userData.guide > 0);

		UpdateEnergyText();
		// The bar is clamped to the maximum, so surplus energy shows only in the text.
		int start = Mathf.Min(from, Global.wheelData.maxTili);
		int end = Mathf.Min(to, Global.wheelData.maxTili);
		StartCoroutine(Play_EnergyAni(start, end, showEnergyEffect));
	}

	IEnumerator Play_EnergyAni(int start, int end, bool showEnergyEffect = false){
		// UV动画参数
		if(showEnergyEffect){
			EventCenter.Invoke("TiliEffect", Utils.Hash("energy", end));
		}
		float minUv = 0.51f;
		float maxUv = 0.993f;
		MeshRenderer mr = transform.parent.FindChild("Energy").GetComponent<MeshRenderer>();
		Material material = Utils.GetSharedMaterial(mr);
		Vector2 uv = material.mainTextureOffset;
		// Maps energy to a UV x between 0.51 and 0.993; e.g. 5 of 10 gives 0.51 + 0.5 * 0.483 =
		// 0.7515, reached linearly over 60 frames.
		float startUVX = (float)start/(float)Global.wheelData.maxTili * (maxUv - minUv) + minUv;
		float endUVX = (float)end/(float)Global.wheelData.maxTili * (maxUv - minUv) + minUv;
		for(int i=1; i<=60; i++){
			uv.x = EasingCurves.linear(startUVX, endUVX, i/60f);
			material.mainTextureOffset = uv;
			yield return 0;
		}
		yield return new WaitForSeconds(1 - Mathf.Abs(end - start)*0.1f);
	}

	IEnumerator EnergyCutdownEffect(int energy){
		float startX = -113;
		float endX = 105;
		float topY = -228;
		float bottomY = -272;

		// Places the holder on a V-shaped path: energy 0 at (-113,-228), half the maximum at the
		// bottom (0,-272) and full at (105,-228). It is shown for 2 seconds.
		float halfMaxEnergy = Global.wheelData.maxTili/2;
		Transform energyCutdownEffect = transform.parent.FindChild("Energy/EnergyHolder");
		Vector3 position = new Vector3(0, 0, -0.38f);
		if(energy <= Global.wheelData.maxTili/2){
			position.x = EasingCurves.linear(startX, 0, energy/halfMaxEnergy);
			position.y = EasingCurves.linear(topY, bottomY, energy/halfMaxEnergy);
		}else{
			position.x = EasingCurves.linear(0, endX, (energy - halfMaxEnergy)/halfMaxEnergy);
			position.y = EasingCurves.linear(bottomY, topY, (energy - halfMaxEnergy)/halfMaxEnergy);
		}
		energyCutdownEffect.localPosition = position;
		energyCutdownEffect.gameObject.SetActive(true);
		yield return new WaitForSeconds(2);
		energyCutdownEffect.gameObject.SetActive(false);
	}

	IEnumerator EnergyNotEnoughtTextEffect(){
		Text energyText = transform.FindChild("Container/Energy").GetComponent<Text>();
		Color red = new Color32(255, 0, 0, 255);
		Color white = new Color32(255, 255, 255, 255);
		// Three red-then-white flashes of 0.1 s per color, 0.6 s in all.
		for(int i=3; i>0; i--){
			energyText.color = red;
			yield return new WaitForSeconds(0.1f);
			energyText.color = white;
			yield return new WaitForSeconds(0.1f);
		}
	}
}
