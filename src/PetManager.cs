/*
 * Holds pet state in a singleton Pet created by Initialize and exposed through static members that
 * return 0, null or false until the singleton and its data exist. Initialize loads UI and pet
 * prefabs in order, hands the cat and land to Global.petIsland, then starts InitData to fetch the
 * player's pets and three config downloads. SetCurrent selects the followed pet and restarts
 * Notice, which later shows interaction bubbles; Interaction, Feed and NormalInteraction drive the
 * Animator and restart the random-animation loop Notice stops. Logout clears the singleton so
 * pending fetches of the old instance stop.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;

public class Pet {
	#region Properties
	private List<PetConfig> petConfig;
	private List<FeedConfig> feedConfig;
	private List<SkillConfig> skillConfig;

	private List<PetData> petDatas;

	private int _tiliGrow = 0;
	/// <summary>
	/// Position in petDatas of the followed pet; -1 until SetCurrent matches one, which keeps
	/// currentPet null.
	/// </summary>
	private int index = -1;
	/// <summary>
	/// Server time of the last interaction, read from follow.interactTime by SetCurrent.
	/// </summary>
	private int lastInteraction = 0;
	/// <summary>
	/// Seconds between interactions from the server, used to time the next Notice.
	/// </summary>
	private int interactionGap = 0;
	/// <summary>
	/// Seconds the Notice bubbles stay before bursting.
	/// </summary>
	private int guideTime = 0;

	Animator anim;
	/// <summary>
	/// Indexed by the same random 0-2 value cast to InteractionType in Notice, so its first three
	/// entries pair with the bubble shown.
	/// </summary>
	private string[] randStatus = new string[] { "maiMeng", "daiJi", "beiQiFu", "paZhe" };
	private string[] randTrigger = new string[] { "toDaiJi", "toShuiJiao", "toMaiMeng", "toBeiQiFu", "toPaZhe" };
	private string[] normalStatus = new string[] { "daiJi", "shuiJiao", "maiMeng", "beiQiFu", "paZhe" };

	GameObject buyEffect, feedEffect, interactEffect;

	Coroutine cRandom = null;
	/// <summary>
	/// Time.time of the last successful InitData; with requesting, it throttles refetches, and both
	/// are reset on logout.
	/// </summary>
	static float time = 0;
	static bool requesting = false;
	#endregion

	#region Singleton
	public static Pet pet = null;

	public static PetData currentPet {
		get {
			if (pet != null && pet.index >= 0 && pet.petDatas != null && pet.index < pet.petDatas.Count) {
				return pet.petDatas[pet.index];
			}

			return null;
		}
	}

	public static int currentTiliMax {
		get {
			if (pet == null || pet.petConfig == null) {
				return 0;
			}

			foreach (PetConfig config in pet.petConfig) {
				if (config.id == currentPet.id) {
					return config.maxTili;
				}
			}

			return 0;
		}
	}

	public static int curProbability {
		get {
			SkillConfig skill = curSkill;
			if (skill == null) {
				return 0;
			}

			if (currentPet.tili >= currentTiliMax) {
				// Full tili always gives 100, whatever the levels say.
				return 100;
			}

			// Percent of max tili rounded up, then matched against each level's inclusive range;
			// e.g. tili 30 of 80 gives 37.5, so 38.
			int percent = Mathf.CeilToInt((float)(currentPet.tili) / (float)currentTiliMax * 100);
			foreach (SkillLevel level in skill.levels) {
				if (percent >= level.tiliMin && percent <= level.tiliMax) {
					return level.trigger;
				}
			}

			return 0;
		}
	}

	public static bool configLoaded {
		get {
			return pet != null && pet.feedConfig != null && pet.petConfig != null && pet.skillConfig != null;
		}
	}

	public static SkillConfig curSkill {
		get {
			if (pet == null || currentPet == null || pet.feedConfig == null || pet.petConfig == null || pet.skillConfig == null) {
				return null;
			}

			// Resolved through the pet config's skillId, then the skill list; null if either
			// lookup misses.
			int skillId = -1;
			foreach (PetConfig config in pet.petConfig) {
				if (config.id == currentPet.id) {
					skillId = config.skillId;
					break;
				}
			}

			if (skillId == -1) {
				return null;
			}

			foreach (SkillConfig skill in pet.skillConfig) {
				if (skill.id == skillId) {
					return skill;
				}
			}

			return null;
		}
	}

	public static int curFoodNum {
		get {
			if (currentPet == null) {
				return 0;
			}

			int total = 0;
			foreach (int num in currentPet.items.Values) {
				total += num;
			}

			return total;
		}
	}

	/// <summary>
	/// Registers itself as the singleton; only Initialize constructs it, and only when pet is null.
	/// </summary>
	private Pet() {
		pet = this;
		petDatas = new List<PetData>();
		
		EventCenter.AddListener("GameStart", OnGameStart);
		EventCenter.AddListener("Logout", OnLogout);
	}

	public static bool AddPet(LitJson.JsonData data) {
		var ret = JsonUtils.GetInt(data, "ret", int.MinValue);
		var data2 = JsonUtils.GetJson(data, "petInfo");

		// ret must be 0 and petInfo present; the new pet is appended, then SetCurrent uses the
		// full response to pick the followed one.
		if (ret != 0 || data == null || data2 == null) {
			return false;
		} else {
			pet.petDatas.Add(pet.Parse(data2));
			pet.SetCurrent(data);
			return true;
		}
	}
	public static int tiliGrow {
		get {
			if (pet == null)
				return 0;
			return pet._tiliGrow;
		}
	}

	public static void ResetGrownTili() {
		if (pet != null) {
			pet._tiliGrow = 0;
		}
	}

	private void OnGameStart(object obj) {
		// Unsubscribes itself so the random loop starts once per Pet instance.
		EventCenter.RemoveListener("GameStart", OnGameStart);
		cRandom = CoroutineProxy.Start(RandomAnim());
	}

	/// <summary>
	/// Fires a random trigger every 15 seconds, paused while the pet guide runs; it ends once
	/// bubbles show, and Interaction or NormalInteraction start it again.
	/// </summary>
	IEnumerator RandomAnim() {
		while (true) {
			yield return new WaitForSeconds(15);
			
			while (NewbieGuide.petGuiding) {
				yield return 0;
			}

			if (UIPetBubble.isShow) {
				yield break;
			}

			if (anim == null) {
				// No Animator yet: skip this round and wait another 15 seconds.
				continue;
			}

			string trigger = randTrigger[Random.Range(0, randTrigger.Length)];
			anim.SetTrigger(trigger);
		}
	}
	private void OnLogout(object obj) {
		EventCenter.RemoveListener("Logout", OnLogout);
		// Dropping the singleton makes a pending InitData see a different owner and stop.
		pet = null;
		time = 0;
		requesting = false;
	}
	public static IEnumerator Initialize() {
		if (pet != null) {
			yield break;
		}

		new Pet();

		// Prefabs load one after another; the UI prefabs are instantiated, the effects kept as
		// templates for later Instantiate calls.
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Pet");
		yield return request;
		GameObject.Instantiate(request.asset);

		request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_PetQuickPayment");
		yield return request;
		GameObject.Instantiate(request.asset);

		request = Resources.LoadAsync<GameObject>("Prefabs/Pet/buyFish");
		yield return request;
		pet.buyEffect = request.asset as GameObject;

		request = Resources.LoadAsync<GameObject>("Prefabs/Pet/PetEating");
		yield return request;
		pet.feedEffect = request.asset as GameObject;

		request = Resources.LoadAsync<GameObject>("Prefabs/Pet/PetInteraction");
		yield return request;
		pet.interactEffect = request.asset as GameObject;

		request = Resources.LoadAsync<GameObject>("Prefabs/Pet/Cat");
		yield return request;
		GameObject go = GameObject.Instantiate(request.asset) as GameObject;
		Global.petIsland.pet = go;
		pet.anim = go.GetComponent<Animator>();

		request = Resources.LoadAsync<GameObject>("Prefabs/Pet/Pet_Dao");
		yield return request;
		Global.petIsland.land = GameObject.Instantiate(request.asset) as GameObject;

		// The island shows at once only for players who finished the pet guide.
		if (NewbieGuide.isPetGuided) {
			Global.petIsland.StartCoroutine(Global.petIsland.Show(false));
		}
		else {
			Global.petIsland.StartCoroutine(Global.petIsland.Hide(false));
		}

		Global.petIsland.StartCoroutine(InitData());
		pet.InitConfig();
	}

	public static IEnumerator InitData() {
		// Skips when a fetch is running or one succeeded less than 300 seconds ago; time 0 means
		// none has.
		if (requesting || (time != 0 && Time.time - time < 300f)) {
			yield break;
		}

		requesting = true;
		// Remembers the instance so a logout during the request ends the loop.
		Pet owner = pet;

		while (true) {
			var form = new WWWForm();
			form.AddField("uid", Global.userData.uid);

			HTTPOperation operation = HTTP.Submit("petSmash/get/", form);

			yield return CoroutineProxy.Start(operation);

			if (pet != owner) {
				yield break;
			}

			var data = operation.GetJsonData();
			if (JsonUtils.GetInt(data, "ret", int.MinValue) == 0) {
				// Gap and guide time are stored before SetCurrent, which uses the gap to time
				// Notice.
				pet.interactionGap = JsonUtils.GetInt(data, "interactTime", int.MaxValue);
				pet.guideTime = JsonUtils.GetInt(data, "intGuideTime", 0);
				var pets = JsonUtils.GetArray(data, "pets");
				// The list is replaced wholesale with the server's pets.
				pet.petDatas.Clear();

				foreach (var data2 in pets) {
					pet.petDatas.Add(pet.Parse(data2));
				}

				pet.SetCurrent(data);

				// No followed pet starts the pet guide; otherwise the island shows, animated only
				// while a game is playing.
				if (currentPet == null) {
					NewbieGuide.isPetGuided = false;
					CoroutineProxy.Start(NewbieGuide.InitializePetGuide());
				}
				else {
					NewbieGuide.isPetGuided = true;
					CoroutineProxy.Start(Global.petIsland.Show(Global.gameStatus == GameStatus.Playing));
				}

				break;
			}

			// Failed response: retry every 3 seconds until ret is 0.
			yield return new WaitForSeconds(3);
		}

		time = Time.time;
		requesting = false;
	}

	private void InitConfig() {
		Global.petIsland.StartCoroutine(ParsePetConfig());
		Global.petIsland.StartCoroutine(ParseFeedConfig());
		Global.petIsland.StartCoroutine(ParseSkillConfig());
	}

	private IEnumerator ParsePetConfig() {
		var www = new WWW(Global.CdnUrl + "config/" + Global.userData.petConfig);
		yield return www;

		// The list is assigned before the response is checked, so configLoaded sees it non-null
		// while a retry is pending.
		petConfig = new List<PetConfig>();
		var json = DisposeWWW(www);
		if (json == null) {
			yield return new WaitForSeconds(3);
			// Retries as a fresh coroutine after 3 seconds; each attempt resets the list.
			CoroutineProxy.Start(ParsePetConfig());
			yield break;
		}

		json = json["pets"];
		foreach (string key in json.Keys) {
			PetConfig config = new PetConfig();
			config.id = JsonUtils.GetInt(json[key], "id", 0);
			config.maxTili = JsonUtils.GetInt(json[key], "maxTili", 0);
			// Only the first entry of skills is kept as the pet's skill.
			config.skillId = JsonUtils.ToInt(JsonUtils.GetArray(json[key], "skills")[0]);
			config.feedItem = JsonUtils.GetString(json[key], "feedItem", string.Empty);

			petConfig.Add(config);
		}
	}

	private IEnumerator ParseFeedConfig() {
		var www = new WWW(Global.CdnUrl + "config/" + Global.userData.feedConfig);
		yield return www;

		feedConfig = new List<FeedConfig>();
		var json = DisposeWWW(www);
		if (json == null) {
			yield return new WaitForSeconds(3);
			CoroutineProxy.Start(ParseFeedConfig());
			yield break;
		}

		// Feed config holds a single petFeedTili entry, so the list has one item.
		json = json["petFeedTili"];

		feedConfig = new List<FeedConfig>();
		FeedConfig config = new FeedConfig();
		config.id = JsonUtils.GetInt(json, "id", 0);
		config.name = JsonUtils.GetString(json, "name", string.Empty);
		config.value = JsonUtils.GetInt(json, "reward_value", 0);

		feedConfig.Add(config);
	}

	private IEnumerator ParseSkillConfig() {
		var www = new WWW(Global.CdnUrl + "config/" + Global.userData.skillConfig);
		yield return www;

		skillConfig = new List<SkillConfig>();
		var json = DisposeWWW(www);
		if (json == null) {
			yield return new WaitForSeconds(3);
			CoroutineProxy.Start(ParseSkillConfig());
			yield break;
		}

		foreach (string key in json.Keys) {
			SkillConfig config = new SkillConfig();
			config.id = JsonUtils.GetInt(json[key], "id", 0);
			config.levels = new List<SkillLevel>();

			foreach (LitJson.JsonData level in JsonUtils.GetArray(json[key], "levels")) {
				SkillLevel skillLevel = new SkillLevel();
				// Integer division by 100, e.g. triggerPer 5000 gives 50; tiliPer is a [min, max]
				// pair of percents.
				skillLevel.trigger = JsonUtils.GetInt(level, "triggerPer", 0) / 100;
				skillLevel.tiliMin = JsonUtils.ToInt(level["tiliPer"][0]);
				skillLevel.tiliMax = JsonUtils.ToInt(level["tiliPer"][1]);
				config.levels.Add(skillLevel);
			}

			skillConfig.Add(config);
		}
	}

	/// <summary>
	/// Returns parsed JSON, or null after logging a transport error or a parse failure; callers
	/// retry on null.
	/// </summary>
	private LitJson.JsonData DisposeWWW(WWW www) {
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(www.error);
			return null;
		}

		try {
			return LitJson.JsonMapper.ToObject(www.text);
		} catch (Exception e) {
			Debug.LogError(e.StackTrace);
			return null;
		}
	}

	private PetData Parse(LitJson.JsonData json) {
		PetData data = new PetData();
		data.id = JsonUtils.GetInt(json, "id", 0);
		// id and index together identify a pet; SetCurrent matches both.
		data.index = JsonUtils.GetInt(json, "index", 0);
		data.tili = JsonUtils.GetInt(json, "tili", 0);
		data.items = new Dictionary<string, int>();
		json = JsonUtils.GetJson(json, "feedItems");

		if (json != null) {
			foreach (var key in json.Keys) {
				data.items.Add(key, JsonUtils.GetInt(json, key, 0));
			}
		}

		return data;
	}

	private void SetCurrent(LitJson.JsonData json) {
		// _t is compared with follow.interactTime to find how long ago the pet was last interacted
		// with.
		int lastTime = (int)JsonUtils.GetDouble(json, "_t", 0);
		json = JsonUtils.GetJson(json, "follow");
		for (int i = 0; i < petDatas.Count; i++) {
			// The index changes, and MarkChange fires, only when a different entry matches follow.
			if (petDatas[i].id == JsonUtils.GetInt(json, "petId", 0) && petDatas[i].index == JsonUtils.GetInt(json, "index", 0) && this.index != i) {
				this.index = i;
				UIPet.MarkChange();
			}
		}

		UIPet.TiliChange();
		lastInteraction = JsonUtils.GetInt(json, "interactTime", int.MaxValue);

		if (cNotice != null) {
			CoroutineProxy.Stop(cNotice);
		}

		// Delay is the gap minus time elapsed since the last interaction; e.g. gap 600, _t 1000
		// and interactTime 700 give 300 seconds.
		cNotice = CoroutineProxy.Start(Notice(interactionGap - Mathf.Abs(lastTime - lastInteraction)));
	}

	private Coroutine cNotice = null;

	IEnumerator Notice(int gap) {
		gap = Mathf.Clamp(gap, 0, gap);
		yield return new WaitForSeconds(gap);
		// Waits until a pet with a skill exists and its tili is below max; leaves if the game
		// returns to None status.
		while (currentPet == null || curSkill == null || currentPet.tili >= currentTiliMax) {
			if (Global.gameStatus == GameStatus.None) {
				yield break;
			}

			yield return 0;
		}
		int interact = Random.Range(0, 3);
		UIPetBubble.ShowBubbles((InteractionType)interact);

		// Random animations stop while bubbles are up; Interaction starts them again.
		if (cRandom != null) {
			CoroutineProxy.Stop(cRandom);
		}

		while (Global.gameStatus != GameStatus.Playing) {
			yield return 0;
		}

		// The top tip shows only when the camera is away from the pet views.
		if (Global.camera.status != CameraStatus.Pet && Global.camera.status != CameraStatus.Island2Pet && Global.camera.status != CameraStatus.Pet2Island) {
			TopTip.Show(Language.GetText("UI.Pet.topTip"));
		}

		anim.CrossFade(randStatus[interact], 0.5f);
		yield return new WaitForSeconds(guideTime);
		UIPetBubble.BurstBubbles();
	}

	float lastNormalInteraction = 0;
	public static void Interaction() {
		// At full tili only a tip and empty bubbles show, and no request is sent.
		if (currentPet.tili >= currentTiliMax) {
			TopTip.Show(Language.GetText("UI.Pet.topTip.fullOfEnergy"));
			UIPetBubble.ShowBubbles(InteractionType.None);
			return;
		}

		EventCenter.Invoke("LoadingActive", true);
		var form = new WWWForm();
		form.AddField("uid", Global.userData.uid);
		HTTP.Submit("petSmash/interact/", form, json => {
			EventCenter.Invoke("LoadingActive", false);
			bool result = JsonUtils.GetInt(json, "ret", int.MinValue) == 0;
			NewbieGuide.InvokeEvent(GuideEvent.PetResult, result);

			if (!result) {
				NetUtils.BadNetwork();
				UIPetBubble.ShowBubbles(InteractionType.None);
				return;
			}

			// The reaction depends on the current Animator state: daiJi gives wanShua, beiQiFu
			// gives shuiJiao, any other fuMo; trigger names are the enum names.
			InteractionType type = InteractionType.fuMo;
			AnimatorStateInfo info = pet.anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("daiJi")) {
				type = InteractionType.wanShua;
			}
			if (info.IsName("beiQiFu")) {
				type = InteractionType.shuiJiao;
			}

			if (pet.cNotice != null) {
				CoroutineProxy.Stop(pet.cNotice);
			}

			pet.anim.SetTrigger(type.ToString());
			// Response tili replaces the local value, falling back to it when missing; SetCurrent
			// then restarts the Notice timer from the new interactTime.
			currentPet.tili = JsonUtils.GetInt(json["pet"], "tili", currentPet.tili);
			pet.SetCurrent(json);
			UIPet.TiliChange();

			AudioPlayer.Play("petInteract.mp3");
			AudioPlayer.Play("petEnergyGrow.mp3");

			UnityEngine.GameObject effect = UnityEngine.GameObject.Instantiate(pet.interactEffect) as UnityEngine.GameObject;
			UnityEngine.GameObject.Destroy(effect, 5f);

			pet.cRandom = CoroutineProxy.Start(pet.RandomAnim());
		});
	}

	public static void NormalInteraction() {
		// Seven-second cooldown, and no reaction while bubbles are shown.
		if (Time.time - pet.lastNormalInteraction < 7f || UIPetBubble.isShow) {
			return;
		}

		if (pet.cRandom != null) {
			CoroutineProxy.Stop(pet.cRandom);
		}

		pet.ChangeAnim();

		GameObject effect = GameObject.Instantiate(pet.interactEffect) as GameObject;
		GameObject.Destroy(effect, 5f);

		pet.lastNormalInteraction = Time.time;
		// Restarting the loop delays the next random trigger a full 15 seconds.
		pet.cRandom = CoroutineProxy.Start(pet.RandomAnim());
	}

	void ChangeAnim() {
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		int random;
		// Rerolls until the state differs from the current one; at most one of the five names can
		// match, so the loop ends.
		do {
			random = Random.Range(0, normalStatus.Length);
		} while (info.IsName(normalStatus[random]));

		anim.CrossFade(normalStatus[random], 0.12f);
	}
	
	public static void Feed(int count = 1) {
		if (currentPet.tili >= currentTiliMax) {
			TopTip.Show(Language.GetText("UI.Pet.topTip.fullOfEnergy"));
			return;
		}

		string id = null;
		// Keeps the last key in enumeration order that has at least count items.
		foreach (string key in currentPet.items.Keys) {
			if (currentPet.items[key] >= count) {
				id = key;
			}
		}

		// No item with enough stock opens the quick payment UI instead.
		if (string.IsNullOrEmpty(id)) {
			UIPetQuickPayment.Show();
			return;
		}

		var form = new WWWForm();
		form.AddField("uid", Global.userData.uid);
		form.AddField("petId", currentPet.id);
		form.AddField("index", currentPet.index);
		form.AddField("itemId", id);
		form.AddField("count", count);

		EventCenter.Invoke("LoadingActive", true);
		HTTP.Submit("petSmash/feed/", form, data => {
			EventCenter.Invoke("LoadingActive", false);
			bool result = JsonUtils.GetInt(data, "ret", int.MinValue) == 0;
			if (result) {
				currentPet.tili = JsonUtils.GetInt(data["pet"], "tili", 0);
				// Stock is decremented locally; the server response only supplies tili.
				currentPet.items[id] -= count;
				UIPet.TiliChange();
				UIPet.FoodChange();

				AnimatorStateInfo info = pet.anim.GetCurrentAnimatorStateInfo(0);
				// The feeding trigger fires only from the daiJi or beiQiFu states.
				if (info.IsName("daiJi") || info.IsName("beiQiFu")) {
					pet.anim.SetTrigger(InteractionType.weiYang.ToString());
				}

				AudioPlayer.Play("petFeed.mp3");
				AudioPlayer.Play("petEnergyGrow.mp3");

				UnityEngine.GameObject effect = UnityEngine.GameObject.Instantiate(pet.feedEffect) as UnityEngine.GameObject;
				UnityEngine.GameObject.Destroy(effect, 7f);
			}
			else {
				NetUtils.BadNetwork();
			}

			// The guide is told the result whether or not the feed succeeded.
			NewbieGuide.InvokeEvent(GuideEvent.PetResult, result);
		});
	}

	public static bool ReceiveItem(LitJson.JsonData json, bool delta = false) {
		bool hasNewFish = false;
		if (currentPet == null) {
			return hasNewFish;
		}

		// Each item id updates every pet that already holds it; ids no pet holds are ignored.
		foreach (string id in json.Keys) {
			foreach (PetData data in pet.petDatas) {
				if (data.items.ContainsKey(id)) {
					// delta adds the amount; otherwise the value is absolute, keeping the old
					// count when missing. hasNewFish is overwritten per match, so it reflects the
					// last one.
					if (delta) {
						var add = JsonUtils.GetInt(json, id, 0);
						data.items[id] += add;
						hasNewFish = add > 0;
					}
					else {
						var num = JsonUtils.GetInt(json, id, data.items[id]);
						hasNewFish = num > data.items[id];
						data.items[id] = num;
					}
				}
			}
		}

		return hasNewFish;
	}

	public static void ReceiveItemWithEffect(LitJson.JsonData json, bool delta = false) {
		// Plays the effect when there is no pet yet but petFeedTili is positive, or when
		// ReceiveItem reports an increase; in the first case ReceiveItem is not called.
		if ((currentPet == null && JsonUtils.GetInt(json, "petFeedTili", 0) > 0) || ReceiveItem(json, delta)) {
			CoroutineProxy.Start(pet.PlayBuyFoodEffect());
		}
	}

	IEnumerator PlayBuyFoodEffect() {
		// Waits until no popup is open, then one more second.
		while (Global.isPopup) {
			yield return 0;
		}

		yield return new WaitForSeconds(1);

		UnityEngine.Transform trans = (UnityEngine.GameObject.Instantiate(buyEffect) as UnityEngine.GameObject).transform;
		trans.SetParent(Global.camera.transform, false);
		UnityEngine.GameObject.Destroy(trans.gameObject, UIPet.isVisible ? 1.75f : 2.4f);

		UIPet.ShowNewFish();

		AudioPlayer.Play("cong.mp3");
	}

	public static void Spawn(int money = 0) {
		var form = new WWWForm();
		form.AddField("uid", Global.userData.uid);
		// Type 1 when the player has no pet; otherwise type 2 with money as value.
		if (pet.petDatas.Count == 0) {
			form.AddField("type", 1);
		}
		else {
			form.AddField("type", 2);
			form.AddField("value", money);
		}

		HTTP.Submit("petSmash/active/", form, data => {
			AddPet(data);
		});
	}

	public static void Add1Tili() {
		if (currentPet != null) {
			// Counts grown tili for tiliGrow until ResetGrownTili zeros it; ignored with no
			// current pet.
			pet._tiliGrow++;
		}
	}
	#endregion

}

/// <summary>
/// Server data of one pet: items maps item id to count.
/// </summary>
public class PetData {
	public int id;
	public int index;
	public Dictionary<string, int> items;
	public int tili;
}

public class PetConfig {
	public int id;
	public int maxTili;
	public int skillId;
	public string feedItem;
}

public class FeedConfig {
	public int id;
	public string name;
	public int value;
}

public class SkillConfig {
	public int id;
	public List<SkillLevel> levels;
}

/// <summary>
/// Inclusive tili percent range [tiliMin, tiliMax] and the trigger value curProbability returns for
/// it.
/// </summary>
public class SkillLevel {
	public int trigger;
	public int tiliMin;
	public int tiliMax;
}
