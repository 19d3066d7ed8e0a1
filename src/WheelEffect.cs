/*
 * Plays the wheel's reward effects. Listeners added in OnEnable and removed in OnDisable, plus the
 * public PlayEffect, lead into coroutines that show child objects, run HOTween tweens and play
 * sounds. Prize is the main path: it picks an effect by the "stype" string, holds
 * WheelButton.isEffectPlaying true while it plays, hands cleanup to HidePrize, then reports
 * through SendMessageUpwards("PrizeAniFinished"). The shield path spans several calls: Prize
 * starts the Shield animator and keeps its audio id in shieldAudioId, ShieldRotateFinished then
 * starts ShieldFly, which pauses and resumes that sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Holoville.HOTween;

public class WheelEffect : MonoBehaviour {
	public GameObject WheelChangeAni;
  public GameObject StarMoneyAni;
  public Text levelText;
  public Image xImg;
  public Text starMoneyText;
  public CanvasGroup xImgCanvasGroup;
  public GameObject bigStar;
  public CanvasGroup starMoneyTextCanvasGroup;
  public GameObject jiayi;
  public FadeImage border;
  public GameObject head;
  public Transform tiliEffectTrans;
  public WheelTexts moneyTexts;
  public WheelTexts starTexts;
  public WheelTexts multipleTexts;

	public Image changingItem;
	private Vector3 initChangingItemPosition;
	public Image[] texts;

	int shieldAudioId;

	/// <summary>
	/// Stores changingItem's starting local position once, because OnWheelChange moves that image
	/// away and puts it back at this point every time it runs.
	/// </summary>
	void Awake() {
		border.visible = true;
		initChangingItemPosition = changingItem.transform.localPosition;
		changingItem.gameObject.SetActive(false);
	}

	/// <summary>
	/// Listeners are registered only while the component is enabled, and OnDisable removes the same
	/// six, so hidden wheel effects get no events.
	/// </summary>
	void OnEnable() {
     EventCenter.AddListener("StealSeparateHead", OnSeparateHead);
     EventCenter.AddListener("StealStatus", OnStealStatus);
     EventCenter.AddListener("WheelShildToWater", ShieldToWater);
     EventCenter.AddListener("ShieldMountEffect", ShieldMount);
     EventCenter.AddListener("AddEnergyEffect", AddEnergyEffect);
     EventCenter.AddListener("TiliEffect", TiliEffect);
  }
 
  void OnDisable() {
     EventCenter.RemoveListener("StealSeparateHead", OnSeparateHead);
     EventCenter.RemoveListener("StealStatus", OnStealStatus);
     EventCenter.RemoveListener("WheelShildToWater", ShieldToWater);
     EventCenter.RemoveListener("ShieldMountEffect", ShieldMount);
     EventCenter.RemoveListener("AddEnergyEffect", AddEnergyEffect);
     EventCenter.RemoveListener("TiliEffect", TiliEffect);
  }

	/// <summary>
	/// Puts a sprite on each wheel slot: texts[i] matches wheelData.items[i], so texts needs at
	/// least as many entries as items. Items whose type is neither "money" nor "starMutiple" keep
	/// their current sprite.
	/// </summary>
	public void SetValueText() {
		if (Global.wheelData.items == null)
			return;
		for (int i = 0, len = Global.wheelData.items.Length; i < len; i++) {
			var item = Global.wheelData.items[i];
			if (item.type == "money") {
				texts[i].sprite = moneyTexts.GetSprite(item.value);
				texts[i].SetNativeSize();
			} else if (item.type == "starMutiple") {
				texts[i].sprite = starTexts.GetSprite(item.value);
				texts[i].SetNativeSize();
			}
		}
	}

	/// <summary>
	/// Event entry point that runs the same Prize coroutine as PlayEffect, with the event argument
	/// used as its Hashtable.
	/// </summary>
	void AddEnergyEffect(object obj) {
		Hashtable ht = (Hashtable)obj;
		StartCoroutine(Prize(ht));
	}

	/// <summary>
	/// Places the effect marker along a curve set by the value. The value is the "energy" entry
	/// when given, otherwise wheelData.energy. At or below half of maxTili it goes from (zR, yU)
	/// toward (0, yD), and above half it goes from (0, yD) toward (zL, yU).
	/// </summary>
	void TiliEffect(object o) {
		Hashtable ht = (Hashtable)o;
		int value = Global.wheelData.energy;
		if (ht.ContainsKey("energy"))
			value = (int)ht["energy"];
		float zR = -0.166f;
		float zL = 0.186f;
		float yU = -0.365f;
		float yD = -0.4f;
		// Half of maxTili is the range of each half of the curve. For example, with maxTili 10 and
		// value 2 the fraction is 2/5 = 0.4, and with value 7 the second branch uses (7-5)/5 =
		// 0.4.
		float maxValue = Global.wheelData.maxTili / 2;
		Vector3 pos = new Vector3(0f, 0f, -0.2f);
		if (value <= Global.wheelData.maxTili / 2) {
			pos.x = EasingCurves.linear(zR, 0, value / maxValue);
			pos.y = EasingCurves.linear(yU, yD, value / maxValue);
		} else {
			pos.x = EasingCurves.linear(0, zL, (value - maxValue) / maxValue);
			pos.y = EasingCurves.linear(yD, yU, (value - maxValue) / maxValue);
		}
		pos.z = -0.2f;
		tiliEffectTrans.localPosition = pos;
		StartCoroutine(TiliEffectIenumerator());
	}

	/// <summary>
	/// Shows the marker for 1.5 seconds and then hides it.
	/// </summary>
	IEnumerator TiliEffectIenumerator() {
		tiliEffectTrans.gameObject.SetActive(true);

		yield return new WaitForSeconds(1.5f);

    tiliEffectTrans.gameObject.SetActive(false);
  }

	/// <summary>
	/// Fades the border out and passes the head object on, through the "StealCopyHead" event, to
	/// whoever copies it.
	/// </summary>
	void OnSeparateHead(object args) {
		border.FadeOut();
		EventCenter.Invoke("StealCopyHead", head);	
	}

	void OnStealStatus(object args) {
		// The boxed argument is unboxed to int and then cast to the enum, because unboxing
		// straight to StealStatus would throw when the box holds an int.
		StealStatus status = (StealStatus)(int)args;
		if (status == StealStatus.Prepare) {
			border.FadeIn();
      StartCoroutine(HeadEffect());
		}
		if (status == StealStatus.Ready) {
			border.visible = true;
		}
	}

	/// <summary>
	/// Shows the "TLP/p2" child of the given object for two seconds.
	/// </summary>
	IEnumerator hideBottleCap(GameObject energy) {
		GameObject go = energy.transform.FindChild("TLP/p2").gameObject;
		go.SetActive(true);
		yield return new WaitForSeconds(2f);
		go.SetActive(false);
  }

	/// <summary>
	/// Drops the shield from the given position into the sea. It falls to Global.seaPlaneY over one
	/// second after a 0.1 second delay, sends a splash event, sinks 0.3 further, and then hides. At
	/// the same time it spins to 1080 degrees about Y.
	/// </summary>
	void ShieldToWater(object o) {
		Hashtable ht = (Hashtable)o;
		Vector3 startPosition = (Vector3)ht["position"];
		Transform sheildTransform = transform.FindChild("ShieldToWater");
		sheildTransform.position = startPosition;
    
    // The shield is drawn larger (0.13) while the camera is in Play status and smaller (0.08)
    // otherwise.
    sheildTransform.localScale = Vector3.one * (Global.camera.status == CameraStatus.Play ? 0.13f : 0.08f);
		sheildTransform.gameObject.SetActive(true);
		// PrizeAniFinished is sent right away, before the fall tween has even started.
		SendMessageUpwards("PrizeAniFinished", "shieldtowater");
		startPosition.y = Global.seaPlaneY;
		var tweener = HOTween.To(sheildTransform, 1f, new TweenParms().Prop("position", startPosition)
			.Delay(0.1f)
			.Ease(EaseType.EaseInQuad)
			.OnComplete(delegate() {
				Hashtable htWheelSplash = new Hashtable();
				htWheelSplash["Play"] = 1;
				htWheelSplash["position"] = sheildTransform.position;
				EventCenter.Invoke("WheelSplash", htWheelSplash);
				AudioPlayer.Play("WaterSplash.mp3");
				// startPosition is a captured copy, so lowering it here only sets the target of
				// the short sinking tween.
				startPosition.y -= 0.3f;
				var tweener2 = HOTween.To(sheildTransform, 0.1f, new TweenParms().Prop("position", startPosition).OnComplete(delegate() {
					sheildTransform.gameObject.SetActive(false);
				}));
				// Only drops with source "Wheel" raise an "AddEnergy" event and show the +1 popup
				// once the splash is done.
				if (ht.ContainsKey("source") && (string)ht["source"] == "Wheel") {
					EventCenter.Invoke("AddEnergy", Utils.Hash("energy", Global.wheelData.energy));                    
					AddOne();
				}
			}));
        
		Vector3 eularAngleY = sheildTransform.localEulerAngles;
		eularAngleY.y = 1080f;
		HOTween.To(sheildTransform, 2f, new TweenParms().Prop("localEulerAngles",eularAngleY)
			.Delay(0.1f)
			.OnComplete(delegate() {
			}));

	}

	/// <summary>
	/// Pops up the jiayi image. Its alpha tweens to 1 while its scale springs to 1.7 over 1.2
	/// seconds. Then, after a 1.1 second hold, it fades to 0 and shrinks to 0 over one second, and
	/// is deactivated, so one popup lasts about 3.3 seconds.
	/// </summary>
	public void AddOne() {
   
        Image jiayiImg = jiayi.GetComponent<Image>();
        RectTransform jiayiRect = jiayi.GetComponent<RectTransform>();
        Color jiayicolor = jiayiImg.color;
        jiayicolor.a = 1f;
        jiayi.SetActive(true);
        Tweener tween1 = HOTween.To(jiayiImg, 1.2f, new TweenParms().Prop("color", jiayicolor).OnComplete(delegate () {
            jiayicolor.a = 0f;
            HOTween.To(jiayiImg, 1f, new TweenParms().Prop("color", jiayicolor).Delay(1.1f));
        })
        );

        Tweener tween2 = HOTween.To(jiayiRect, 1.2f, new TweenParms().Prop("localScale", new Vector3(1.7f,1.7f,0))
            .Ease(EaseType.EaseOutElastic).OnComplete(delegate () {
                HOTween.To(jiayiRect, 1f, new TweenParms().Prop("localScale", new Vector3(0f, 0f, 0f))
                    .Delay(1.1f).OnComplete(delegate () {
                        jiayi.SetActive(false);
                }));
            })
            );
  }

	/// <summary>
	/// Moves the MountEffect child to the given position. Deactivating it and activating it again
	/// puts it through disable and enable even if it was already showing.
	/// </summary>
	void ShieldMount(object o) {
		Hashtable ht = (Hashtable)o;
		Transform mountEffectTransform = transform.FindChild("MountEffect");
    mountEffectTransform.gameObject.SetActive(false);
		mountEffectTransform.position = (Vector3)ht["position"];
    mountEffectTransform.gameObject.SetActive(true);

		SendMessageUpwards("PrizeAniFinished", "shield");
	}

  /// <summary>
  /// Starts ShieldFly, which ends the shield sequence that Prize began in its "shield" branch.
  /// </summary>
  public void ShieldRotateFinished() {
    StartCoroutine(ShieldFly());
  }

  /// <summary>
  /// Stops the shield animator where it stands. During the newbie guide (guide &gt; 0) it pauses
  /// the shield sound kept in shieldAudioId and signals the guide for three seconds before
  /// resuming. Then it hides the shield and light and broadcasts "ShieldFly" with the shield's last
  /// world position.
  /// </summary>
  IEnumerator ShieldFly() {
		GameObject obj = transform.FindChild("Shield").gameObject;
		Animator ani = obj.GetComponent<Animator>();
		ani.enabled = false;
		if (Global.userData.guide > 0) {
			AudioPlayer.Pause(shieldAudioId);
			NewbieGuide.InvokeEvent(GuideEvent.WheelAnimationPause, true);
			yield return new WaitForSeconds(3f);
			NewbieGuide.InvokeEvent(GuideEvent.WheelAnimationPause, false);
			AudioPlayer.Resume(shieldAudioId);
			yield return 0;
		}
		obj.SetActive(false);

    transform.FindChild("Light").gameObject.SetActive(false);
    Hashtable ht = new Hashtable();
    ht["position"] = obj.transform.position;
    EventCenter.Invoke("ShieldFly", ht);
  }

	/// <summary>
	/// Shows the HeadEffect child for four seconds; OnStealStatus starts it on Prepare.
	/// </summary>
	IEnumerator HeadEffect() {
		GameObject effect = transform.FindChild("HeadEffect").gameObject;
		effect.SetActive(true);

		yield return new WaitForSeconds(4f);

		effect.gameObject.SetActive(false);
	}

  public void PlayEffect(Hashtable ht) {
    StartCoroutine(Prize(ht));
  }

  /// <summary>
  /// Runs one prize effect in two phases. The first switch shows the effect and sets aniTime, the
  /// wait before cleanup. After that wait the second switch hides things or starts a follow-up. Any
  /// stype other than "shield" ends with PrizeAniFinished.
  /// </summary>
  IEnumerator Prize(Hashtable ht) {
    string stype = (string)ht["stype"];
    int typeId = ht.ContainsKey("typeId") ? (int)ht["typeId"] : 0 ;
    long value = 0;
    if (ht.ContainsKey("value")) {
			// The boxed value is checked for int or long before unboxing, because unboxing a boxed
			// int as long throws. Any other type leaves value at 0.
			if (ht["value"].GetType() == typeof(int)) {
				value = Convert.ToInt64((int)ht["value"]);
			} else if (ht["value"].GetType() == typeof(long)) {
 				value = (long)ht["value"];
 			} 
		} 

		GameObject obj = null;
    GameObject light = null;
		string audioName = string.Empty;
    float aniTime = 1f;
    bool newIslandEnergy = false;
    Animator ani = null;
    Animation animation = null;
    // Set to true for the whole first phase and to false after the aniTime wait, before the
    // cleanup coroutines run.
    WheelButton.isEffectPlaying = true;
    switch (stype) {
      case "starMutiple":
        audioName = "WheelGoldExcellent.mp3";
        obj = transform.FindChild("Coins03").gameObject;
        // Waits for the whole star count and multiplier display to finish before the coins are
        // shown.
        yield return StartCoroutine(StarMoneyEffect(value));
        // The object is turned off for one frame and then on again, so a coin effect that is
        // already active plays from the start.
        obj.SetActive(false);
        yield return 0;
        obj.SetActive(true);
        AudioPlayer.Play(audioName);
        aniTime = 0.1f;
        Global.userData.ResumeMoney();
        break;
      case "money":
        // Maps typeId to a coin object and a sound: 1 and 5 use Coins01, 8, 6 and 3 use Coins02,
        // and 10 uses Coins03, each with its own sound.
        switch (typeId) {
          case 1:
            audioName = "WheelGoldSmall.mp3";
            obj = transform.FindChild("Coins01").gameObject;
            break;
          case 5:
            audioName = "WheelGoldNormal.mp3";
            obj = transform.FindChild("Coins01").gameObject;
            break;
          case 8:
            audioName = "WheelGoldMed.mp3";
            obj = transform.FindChild("Coins02").gameObject;
            break;
          case 6:
            audioName = "WheelGoldGood.mp3";
            obj = transform.FindChild("Coins02").gameObject;
            break;
          case 10:
            audioName = "WheelGoldGreat.mp3";
            obj = transform.FindChild("Coins03").gameObject;
            break;
          case 3:
            audioName = "WheelGoldLarge.mp3";
            obj = transform.FindChild("Coins02").gameObject;
            break;
        }
        obj.SetActive(false);
        yield return 0;
        obj.SetActive(true);
        AudioPlayer.Play(audioName);
        aniTime = 0.1f;
        Global.userData.ResumeMoney();
        break;
      case "fire":
        aniTime = 3f;
        // The attack payload is passed on as LitJson data, and the light stays on for the 3 second
        // wait until the second switch hides it.
        EventCenter.Invoke("Attack", (LitJson.JsonData)ht["attackData"]);
        AudioPlayer.Play("WheelWinAttack.mp3");
        light = transform.FindChild("Light").gameObject;
        light.SetActive(true);
        break;
			case "steal":
        light = transform.FindChild("Light").gameObject;
        light.SetActive(true);
        obj = transform.FindChild("Steal").gameObject;
        obj.SetActive(true);
        animation = obj.GetComponent<Animation>();
        if (animation != null) {
          animation.Play();
        }
        // Holds the steal animation for 3.02 seconds before cleanup stops it.
        aniTime = 3.02f;
        AudioPlayer.Play("WheelWinSteal.mp3");
        EventCenter.Invoke("Steal", (IslandData[])ht["islandDatas"]);
        break;
      case "tili":
        obj = transform.FindChild("Energy").gameObject;
        // An "effect" value of 2 uses the BuyEnergy light in place of the normal Light.
        bool buyEffect = ht.ContainsKey("effect") && (int)ht["effect"] == 2;
        light = transform.FindChild(buyEffect ? "BuyEnergy" : "Light").gameObject;
        aniTime = 5f;
        newIslandEnergy = ht.ContainsKey("newIslandEnergy") && (bool)ht["newIslandEnergy"];
        bool showRate = ht.ContainsKey("showRate") && (bool)ht["showRate"];
        
        // On the new-island path the sub-coroutines already take up the effect's time, so aniTime
        // is set to 0 afterwards to skip the extra wait. The rate panel coroutine is started
        // without waiting for it.
        if (newIslandEnergy) {
          light.SetActive(false);
          yield return StartCoroutine(PlayNewIslandEnergy(obj, aniTime, ht));
          yield return StartCoroutine(OnWheelChange()); 
          if (showRate) {
            StartCoroutine(UIRatePanel.Show(RateType.Rate, 0));
          }
          aniTime = 0;
        } else if (Global.userData.guide == GuideStep.Attack) {
          obj.SetActive(true);
          light.SetActive(true);
          yield return StartCoroutine(PlayNewbieGuideEnergy(obj, aniTime));
          aniTime = 0;
        } else {
          obj.SetActive(true);
          light.SetActive(true);
          AudioPlayer.Play("WheelWinSpins.mp3");
          // The delay of 4.2 goes with the event; after the 5 second aniTime the second switch
          // sends "AddEnergy" again without a delay.
          EventCenter.Invoke("AddEnergy", Utils.Hash("energy", (int)ht["tmpEnergy"], "noeffect", 1, "delay", 4.2f));
        }
        
        break;
      case "shield":
        aniTime = 0f;
        break;
    }
    if (aniTime > 0) {
      yield return new WaitForSeconds(aniTime);
    }
    WheelButton.isEffectPlaying = false;

    Hashtable htParam = Utils.Hash("stype", stype, "obj", obj, "light", light);
    switch (stype) {
      case "money":
      case "starMutiple":
        StartCoroutine(HidePrize(htParam));
        break;
      case "fire":
        light.SetActive(false);   
        break;
      case "steal":
        if (animation != null) {
          animation.Stop();
        }
        StartCoroutine(HidePrize(htParam));

        // Steal adds two more seconds after cleanup before PrizeAniFinished is sent.
        yield return new WaitForSeconds(2f);
        break;
      case "tili":
        StartCoroutine(HidePrize(htParam));
        EventCenter.Invoke("AddEnergy", Utils.Hash("energy", (int)ht["tmpEnergy"], "noeffect", 1));
        break;
      // The shield has no timed first phase. Its animator and sound start here, and the audio id
      // is saved for ShieldFly, which is reached through ShieldRotateFinished.
      case "shield":
        light = transform.FindChild("Light").gameObject;
        light.SetActive(true);
        obj = transform.FindChild("Shield").gameObject;
        ani = obj.GetComponent<Animator>();
        ani.enabled = true;
        obj.SetActive(true);

        shieldAudioId = AudioPlayer.Play("WheelWinShield.mp3");
        break;
    }
    if (stype != "shield")
      SendMessageUpwards("PrizeAniFinished", stype);
  }

  /// <summary>
  /// Prize never passes "delay", so the first wait is zero seconds, which still lasts one frame.
  /// Coins then stay up for 1.5 more seconds. The energy light goes off 0.2 seconds before the
  /// energy object. Steal hides both at once, and any other stype hides nothing.
  /// </summary>
  IEnumerator HidePrize(Hashtable ht) {
    float delay = ht.ContainsKey("delay") ? (float)ht["delay"] : 0f;
    string stype = ht.ContainsKey("stype") ? (string)ht["stype"] : string.Empty;
    GameObject obj = ht.ContainsKey("obj") ? (GameObject)ht["obj"] : null;
    GameObject light = ht.ContainsKey("light") ? (GameObject)ht["light"] : null;

    yield return new WaitForSeconds(delay);
    switch (stype) {
      case "money":
      case "starMutiple":
        yield return new WaitForSeconds(1.5f);
        obj.SetActive(false);
        break;
      case "tili":
        light.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        obj.SetActive(false);
        break;
      case "steal":
        light.SetActive(false);
        obj.SetActive(false);
        break;
    }
  }

  /// <summary>
  /// Counts the star total up from 0 over 50 frames, then shows the multiplier sprite, then shows
  /// stars times multiplier. Every element it moved or faded is restored at the end, so the next
  /// run starts from the same layout.
  /// </summary>
  IEnumerator StarMoneyEffect(long starMultiple) {   
    StarMoneyAni.SetActive(true);
    AudioPlayer.Play("WheelStarShow.mp3");

    long from = 0;
    long to = Global.userData.stars;
    levelText.gameObject.SetActive(true);
    int frameCount = 50;
    levelText.text = "0";
    levelText.GetComponent<Animator>().enabled = true;

    AudioPlayer.Play("WheelStarEffect.mp3");
    for (int i = 0; i < frameCount; i++) {
      // The fraction i/50 never reaches 1 inside the loop. With 200 stars the last frame shows
      // 196, and the line after the loop sets the exact total.
      int current = (int)Mathf.Round(Mathf.Lerp(from, to, i * 1f/ frameCount));
      levelText.text = current.ToString();
      yield return 0;
    }
    levelText.text = to.ToString();
    levelText.GetComponent<Animator>().enabled = false;
    levelText.transform.localScale = Vector3.one;

    yield return new WaitForSeconds(1f);

    levelText.gameObject.SetActive(false);
    xImg.sprite = multipleTexts.GetSprite(starMultiple);
    Vector3 oldxImgPos = xImg.rectTransform.localPosition;
    xImgCanvasGroup.alpha = 1f;
    xImg.gameObject.SetActive(true);
    AudioPlayer.Play("WheelStarx100.mp3");
    HOTween.To(xImg.rectTransform, 0.2f, new TweenParms().Prop("localPosition", 
        new Vector3(oldxImgPos.x, oldxImgPos.y, 0)).Ease(EaseType.EaseInQuint));
    yield return new WaitForSeconds(0.8f);
    HOTween.To(xImgCanvasGroup, 0.5f, "alpha", 0);
    yield return new WaitForSeconds(0.6f);

    Vector3 oldStarMoneyScale = starMoneyText.rectTransform.localScale;
    starMoneyTextCanvasGroup.alpha = 1f;
    // The amount shown is the product, for example 120 stars with multiplier 5 shows the formatted
    // 600.
    starMoneyText.text = Utils.FormatNum(Global.userData.stars * starMultiple);
    starMoneyText.gameObject.SetActive(true);
    AudioPlayer.Play("WheelStarCoin.mp3");
    HOTween.To(starMoneyText.rectTransform, 0.2f, new TweenParms().Prop("localScale", 
        1.3f * oldStarMoneyScale).Ease(EaseType.EaseOutBack));
    yield return new WaitForSeconds(0.8f);
    HOTween.To(starMoneyTextCanvasGroup, 0.5f, "alpha", 0);
    yield return new WaitForSeconds(0.5f);
    starMoneyText.gameObject.SetActive(false);
    xImg.gameObject.SetActive(false);
    xImg.rectTransform.localPosition = oldxImgPos;
    starMoneyText.rectTransform.localScale = oldStarMoneyScale;
    StarMoneyAni.SetActive(false);
  }

  /// <summary>
  /// Starts the energy object frozen at the island treasure and lifts it 0.4 up. It then parents
  /// the object to the camera and waits for the camera's ToPlay status. After that it resumes the
  /// animation and particles and tweens back to the original position, then adds energy and money.
  /// Finally it restores the original parent, position and rotation.
  /// </summary>
  IEnumerator PlayNewIslandEnergy(GameObject energy, float animationTime, Hashtable ht) {
    long tmpMoney = (long)ht["tmpMoney"];
    energy.SetActive(true);
    Animation animation = energy.GetComponentInChildren<Animation>();
    ParticleSystem[] particles = energy.GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem particle in particles) {
      particle.gameObject.SetActive(false);
    }
    // Speed 0 holds the "Default" clip on its current frame until the camera change is done.
    animation["Default"].speed = 0;
    Treasure treasure = Global.selfIsland.treasure;
    Vector3 originPosition = energy.transform.position;
    Vector3 originEulerAngles = energy.transform.eulerAngles;
    energy.transform.position = treasure.transform.position;
    Tweener tweener = HOTween.To(energy.transform, 1.2f, new TweenParms().Ease(EaseType.EaseOutBack).Prop("position", 
        energy.transform.position + Vector3.up * 0.4f).Delay(0.2f));
    yield return StartCoroutine(tweener.WaitForCompletion());

    // Parenting to the camera keeps the object in view while the camera moves toward the play
    // view.
    energy.transform.SetParent(Global.camera.transform);

    // wait for change to PlayStatus
    while (Global.camera.status != CameraStatus.ToPlay) {
      yield return 0;
    }
    animation["Default"].speed = 1;
    AudioPlayer.Play("WheelWinSpins.mp3");
    foreach (ParticleSystem particle in particles) {
      particle.gameObject.SetActive(true);
    }
    tweener = HOTween.To(energy.transform, 0.5f, 
        new TweenParms().Prop("position", originPosition));
    // The world rotation is set back every frame until both the camera is in Play status and the
    // return tween is done, so the camera's rotation doesn't turn the object.
    while (Global.camera.status != CameraStatus.Play || tweener.isComplete == false) {
      energy.transform.eulerAngles = originEulerAngles;
      yield return 0;
    }
    GameObject obj = transform.FindChild("NewIslandEffect").gameObject;
    obj.SetActive(true);
    EventCenter.Invoke("AddEnergy", Utils.Hash("energy", 
        (int)ht["tmpEnergy"], "noeffect", 1, "delay", 4.2f));
    StartCoroutine(addMoney(tmpMoney));

    // Only the part of the time budget left after the clip time is waited. For example, a budget
    // of 5 with the clip at 1.8 seconds waits 3.2. A negative result is clamped to 0 with a
    // warning.
    animationTime -= animation["Default"].time;
    if (animationTime < 0) {
      animationTime = 0;
      Debug.LogWarning("Wheel energy animation time not enough.");
    }
    yield return new WaitForSeconds(animationTime);
    obj.SetActive(false);
    energy.transform.SetParent(transform);
    energy.transform.position = originPosition;
    energy.transform.eulerAngles = originEulerAngles;
  }

  /// <summary>
  /// Plays the energy clip until it is 28% through, then freezes the clip, its particles and its
  /// sound for the guide's three second pause, and resumes. It then waits out the rest of the time
  /// budget minus the clip time already played.
  /// </summary>
  IEnumerator PlayNewbieGuideEnergy(GameObject energy, float animationTime) {
    energy.SetActive(true);
    int audioId = AudioPlayer.Play("WheelWinSpins.mp3");
    Animation animation = energy.GetComponentInChildren<Animation>();
    while (animation["Default"].normalizedTime < 0.28f) {
      yield return 0;
    }
    animation["Default"].speed = 0;
    ParticleSystem[] particles = energy.GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem particle in particles) {
      particle.playbackSpeed = 0;
    }
    AudioPlayer.Pause(audioId);
    NewbieGuide.InvokeEvent(GuideEvent.WheelAnimationPause, true);
    yield return new WaitForSeconds(3f);
    NewbieGuide.InvokeEvent(GuideEvent.WheelAnimationPause, false);
    yield return 0;
    animation["Default"].speed = 1;
    AudioPlayer.Resume(audioId);
    foreach (ParticleSystem particle in particles) {
      particle.playbackSpeed = 1;
    }
    animationTime -= animation["Default"].time;
    yield return new WaitForSeconds(animationTime);
  }

  /// <summary>
  /// Replaces one wheel slot's sprite. It does nothing unless changedItemIndex is 0 or higher and
  /// changedItem is set. The slot is hidden, and a copy image flies from its starting point into
  /// the slot before the slot shows again. The change is cleared at the end, so it plays only once.
  /// </summary>
  IEnumerator OnWheelChange() {
    int index = Global.wheelData.changedItemIndex;
    if (index < 0 || Global.wheelData.changedItem == null)
      yield break;
    yield return new WaitForSeconds(0.5f);
    AudioPlayer.Play("WheelChange.mp3");
    WheelChangeAni.SetActive(true);
    yield return new WaitForSeconds(0.5f);
    texts[index].gameObject.SetActive(false);
    
    yield return new WaitForSeconds(0.8f);
    Sprite newSprite;
    if (Global.wheelData.items[index].type == "starMutiple") {
      newSprite = starTexts.GetSprite(Global.wheelData.items[index].value);
    } else {
      newSprite = moneyTexts.GetSprite(Global.wheelData.items[index].value);
    }

    changingItem.sprite = newSprite;
    changingItem.SetNativeSize();
    texts[index].sprite = newSprite;
    texts[index].SetNativeSize();
    // The copy's parent takes the slot parent's rotation, so tweening to the slot's local position
    // lands the copy on the slot.
    changingItem.transform.parent.localEulerAngles = texts[index].transform.parent.localEulerAngles;
    changingItem.transform.localPosition = initChangingItemPosition;
    changingItem.gameObject.SetActive(true);

    Tweener tweener = HOTween.To(changingItem.transform, 0.5f, new TweenParms().Prop("localPosition", 
        texts[index].transform.localPosition).Ease(EaseType.EaseInBack));
    while(tweener.isComplete == false) {
      yield return 0;
    }

    texts[index].gameObject.SetActive(true);
    changingItem.gameObject.SetActive(false);

    yield return new WaitForSeconds(2f);
    WheelChangeAni.SetActive(false);
    Global.wheelData.ResetChangedItem();
  }

  /// <summary>
  /// Writes the money amount into __money, then after 0.6 seconds plays the coin sound and calls
  /// ResumeMoney.
  /// </summary>
  static IEnumerator addMoney(long money) {
    Global.userData.__money = money;
    yield return new WaitForSeconds(0.6f);
    AudioPlayer.Play("WheelGoldExcellent.mp3");
    Global.userData.ResumeMoney();
  }
}
