/*
 * Runs a cannon attack on another player's island. Initialize loads the cannon, shell, effects and
 * UI prefabs once, under an "Attack" object attached to the camera. An "Attack" event starts
 * Prepare, which animates the cannon, and ShowIsland, which loads and shows the target island; the
 * two meet when status reaches Ready. Picking a building starts aiming and a server request
 * together, and the shot fires only once both have finished. The reply decides whether the shell
 * hits the building or is thrown back by a shield. A result panel follows, and confirming it
 * returns the camera and clears all per-attack state.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using Holoville.HOTween;

public class AttackController : MonoBehaviour
{
	/// <summary>
	/// rotate1 is the shell's spin rate about the negative x axis while it is being loaded in
	/// Prepare; rotate2 is its spin rate during flight in LaunchShell.
	/// </summary>
	[SerializeField, Range(0,50)] private float rotate1 = 25f;
	[SerializeField, Range(0,50)] private float rotate2 = 8f;
	
	/// <summary>
	/// The Island component on this same GameObject, also published as Global.attackIsland; it
	/// holds the target island's data, buildings and shield.
	/// </summary>
	private Island island;
	private AttackTargetPanel attackTargetPanel;
	private AttackSelect attackSelect;
	private AttackTargetUser attackTargetUser;
	private IslandLoading islandLoading;
	private AssetBundleOperation assetBundleOperation;
	/// <summary>
	/// Parent of the cannon, bomb effect and shell. It is created under the camera, detached from
	/// it while the shell flies, and re-attached in Back.
	/// </summary>
	private Transform attack;
	private GameObject attackFlame;
	private GameObject cannonBomb;
	private Transform cannon;
	private Transform cannonBody;
	private Animation cannonAnimation;
	private Vector3 cannonInitialPosition;
	private Vector3 cannonLoadPosition;
	private Vector3 cannonAttackPosition;
	private Vector3 cannonInitialEulerAngles;
	private Vector3 cannonAttackEulerAngles;

	private Shell shell;
	private Vector3 shellInitialPosition;
	private Vector3 shellInitialEulerAngles;
	private Vector3 shellLoadPosition;
	private Vector3 shellLoadedPosition;
	private Vector3 shellShootPosition;
	private Vector3 shellScale;
	/// <summary>
	/// Id returned by AudioPlayer.Play for the flight whistle, kept so the sound can be stopped on
	/// impact or on deflection.
	/// </summary>
	private int shellFlyAudioId;

	/// <summary>
	/// Set by FlyComplete and cleared when CameraBack ends; Back waits on it while it is non-null,
	/// so the camera return never overlaps the follow-back.
	/// </summary>
	private Coroutine cameraBackCoroutine;
	private Coroutine showIslandCoroutine;
	/// <summary>
	/// Non-null while HideIsland runs. OnHideIsland ignores requests while it is set, and
	/// ShowIsland waits on it before loading.
	/// </summary>
	private Coroutine hideIslandCoroutine;

	private IslandData currentIslandData;
	/// <summary>
	/// The server's reply to the attack request; GetAttackText, OnShare and ShowConfirm read it,
	/// and Deactivate clears it.
	/// </summary>
	private JsonData result;
	/// <summary>
	/// Zero-based index of the chosen building. It is sent to the server as index + 1 and reset to
	/// -1 by Deactivate.
	/// </summary>
	private int goalBuildingIndex;
	/// <summary>
	/// True when the server answers ret 0, meaning a shield blocks the shot. isPetDefend also needs
	/// a "petId" key in the reply, and HardCode.Shield may change both values.
	/// </summary>
	private bool defend;
	private bool isPetDefend;
	/// <summary>
	/// True while the attack request is in flight; Shoot refuses to fire while it is set.
	/// </summary>
	private bool requesting;
	/// <summary>
	/// Set when TakeAim finishes. TakeAim and RequestShoot both call Shoot, and Shoot passes only
	/// after both have finished, so whichever finishes second is the one that fires.
	/// </summary>
	private bool isAimCompleted;
	private bool isInitialized;
	/// <summary>
	/// True for 2.5 s after each attack starts (see SetBusy); ShowIsland waits this out before
	/// building the island.
	/// </summary>
	private bool busy;
	private Transform _btnWheel;
	/// <summary>
	/// Finds the wheel button on first use and records its local position as btnPosition, the rest
	/// position that MoveDownWheelBtn tweens it back to.
	/// </summary>
	private Transform btnWheel
	{
		get
		{
			if(_btnWheel == null)
			{
				_btnWheel = GameObject.Find("Wheel/Button/Container").transform;
				btnPosition = _btnWheel.localPosition;
			}
			return _btnWheel;
		}
	}

	/// <summary>
	/// Holds only the downward tween, which is killed before a new one starts.
	/// </summary>
	private Tweener btnTweener;
	private Vector3 btnPosition;
	
	void Awake()
	{
		Global.attackIsland = island =GetComponent<Island>();
	}
	
	void Start()
	{
		StartCoroutine(island.Hide(false));
		StartCoroutine(Initialize());
	}
	
	void Update()
	{
		// Keeps the island's hide effect on every frame an attack is in any state other than
		// Inactive.
		island.hideEffectActive = status != AttackStatus.Inactive;
	}
	
	void OnEnable()
	{
		// These four registrations are undone in OnDisable, so the controller only reacts to
		// events while it is enabled.
		EventCenter.AddListener("Attack", OnAttack);
		EventCenter.AddListener("AttackShowIsland", OnShowIsland);
		EventCenter.AddListener("AttackHideIsland", OnHideIsland);
		EventCenter.AddListener("AttackDefend", OnDefend);
	}
	
	void OnDisable()
	{
		EventCenter.RemoveListener("Attack", OnAttack);
		EventCenter.RemoveListener("AttackShowIsland", OnShowIsland);
		EventCenter.RemoveListener("AttackHideIsland", OnHideIsland);
		EventCenter.RemoveListener("AttackDefend", OnDefend);
	}
	
	/// <summary>
	/// Loads seven prefabs one after another, yielding a frame between loads to spread the work.
	/// isInitialized is set only at the end, and Attack waits on that flag, so an early Attack
	/// event is delayed rather than dropped. A second run returns at once.
	/// </summary>
	IEnumerator Initialize()
	{
		if(isInitialized)
		{
			yield break;
		}
		yield return 0;
		attack = new GameObject("Attack").transform;
		// Passing false keeps the rig's local transform, so it sits relative to the camera.
		attack.SetParent(Global.camera.transform, false);
		attack.gameObject.SetActive(false);
		
		yield return 0;
		//创置火炮
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Island/AttackCannon");
		// This first load polls isDone each frame; the later loads yield the request itself, which
		// Unity also waits on.
		while(!request.isDone)
		{
			yield return 0;
		}
		GameObject prefab = request.asset as GameObject;
		cannon = Instantiate(prefab).transform;
		cannon.transform.SetParent(attack, false);
		
		cannonAnimation = cannon.GetComponent<Animation>();
		cannonAnimation["TakeAim"].speed = 3f;
		cannonBody = cannon.FindChild("Dummy001/Bone007");
		
		cannonLoadPosition = cannon.localPosition;
		// The three cannon positions differ only in y. The load position is the prefab's own
		// position, the initial position is lower at -2.6, and the attack position is at -1.44.
		// The attack angles pitch the cannon to 25 degrees about x.
		cannonInitialPosition = new Vector3(cannonLoadPosition.x, -2.6f, cannonLoadPosition.z);
		cannonAttackPosition = new Vector3(cannonLoadPosition.x, -1.44f, cannonLoadPosition.z);

		cannonInitialEulerAngles = cannon.localEulerAngles;
		cannonAttackEulerAngles = new Vector3(25, cannonInitialEulerAngles.y, cannonInitialEulerAngles.z);
		
		yield return 0;
		//炸弹
		request = Resources.LoadAsync<GameObject>("Prefabs/Island/CannonBomb");
		yield return request;
		prefab = request.asset as GameObject;
		cannonBomb = Instantiate(prefab) as GameObject;
		cannonBomb.SetActive(false);
		cannonBomb.transform.SetParent(attack);

		yield return 0;
		//火焰
		request = Resources.LoadAsync<GameObject>("Prefabs/Island/AttackFlame");
		yield return request;
		prefab = request.asset as GameObject;
		attackFlame = Instantiate(prefab) as GameObject;
		attackFlame.SetActive(false);
		// Parented to the cannon body bone so the flame follows the cannon's animation.
		attackFlame.transform.SetParent(cannonBody, false);

		yield return 0;
		//目标面板
		request = Resources.LoadAsync<GameObject>("Prefabs/UI/AttackTargetPanel");
		yield return request;
		prefab = request.asset as GameObject;
		GameObject go = Instantiate(prefab) as GameObject;
		go.name = "AttackTargetPanel";
		attackTargetPanel = go.GetComponent<AttackTargetPanel>();
		
		yield return 0;
		//底部选择
		request = Resources.LoadAsync<GameObject>("Prefabs/UI/AttackSelect");
		yield return request;
		prefab = request.asset as GameObject;
		go = Instantiate(prefab) as GameObject;
		go.name = "AttackSelect";
		attackSelect = go.GetComponent<AttackSelect>();
		// Hooks exactly five buttons, so attackSelect.buttons needs at least five entries; the
		// index a button passes becomes goalBuildingIndex in OnSelect.
		for(int i = 0; i < 5; i++)
		{
			IslandButton button = attackSelect.buttons[i];
			button.OnClick += OnSelect;
		}

		yield return 0;
		request = Resources.LoadAsync<GameObject>("Prefabs/UI/AttackTargetUser");
		yield return request;
		prefab = request.asset as GameObject;
		go = Instantiate(prefab) as GameObject;
		attackTargetUser = go.GetComponent<AttackTargetUser>();
		yield return 0;
		
		//加载中
		request = Resources.LoadAsync<GameObject>("Prefabs/UI/AttackIslandLoading");
		yield return request;
		prefab = request.asset as GameObject;
		go = Instantiate(prefab) as GameObject;
		go.SetActive(false);
		islandLoading = go.GetComponent<IslandLoading>();

		yield return 0;
		//炮筒
		request = Resources.LoadAsync<GameObject>("Prefabs/Island/AttackShell");
		yield return request;
		prefab = request.asset as GameObject;
		go = Instantiate(prefab) as GameObject;
		go.SetActive(false);
		shell = go.GetComponent<Shell>();
		// The shell poses come from the prefab's own transform. The initial pose keeps x and y
		// with z set to 2.4, and the loaded pose keeps x and z with y set to -0.144. The shoot
		// pose is fixed and is used once the shell is parented to the cannon.
		shellLoadPosition = go.transform.localPosition;
		shellInitialEulerAngles = go.transform.localEulerAngles;
		shellInitialPosition = new Vector3(shellLoadPosition.x, shellLoadPosition.y, 2.4f);
		shellLoadedPosition = new Vector3(shellLoadPosition.x, -0.144f, shellLoadPosition.z);
		shellShootPosition = new Vector3(0, -0.834f, 2.222f);
		shellScale = go.transform.localScale;
		shell.transform.SetParent(attack, false);
		yield return 0;
		
		isInitialized = true;
	}
	
	/// <summary>
	/// Returns the shell to its start pose under the rig and activates it. Each Prepare needs this
	/// because the previous shot left the shell elsewhere and hidden.
	/// </summary>
	void ResetShell()
	{
		shell.Reset();
		shell.transform.localPosition = shellInitialPosition;
		shell.transform.localScale = shellScale;
		shell.transform.localEulerAngles = shellInitialEulerAngles;
		shell.transform.SetParent(attack, false);
		shell.gameObject.SetActive(true);
	}
	
	//主入口，攻击
	void OnAttack(object args)
	{
		if(status != AttackStatus.Inactive || Global.camera.status != CameraStatus.Play)
		{
			Debug.LogError("Attack at error status. AttackStatus:" + status + " CameraStatus:" + Global.camera.status);
			return;
		}
		StartCoroutine(Attack(args));
	}
	
	/// <summary>
	/// Acts only in Ready. It switches to Shooting first so further clicks are ignored, then starts
	/// aiming and the server request at the same time.
	/// </summary>
	void OnSelect(int index)
	{
		if(status != AttackStatus.Ready)
		{
			return;
		}
		status = AttackStatus.Shooting;
		goalBuildingIndex = index;
		attackSelect.Hide();
		StartCoroutine(attackTargetPanel.Hide());
		StartCoroutine(TakeAim());
		StartCoroutine(RequestShoot());
	}

	/// <summary>
	/// Moves only from Shooted to Backing, so a second call does nothing. That second call can come
	/// from both the share callback and the exception path.
	/// </summary>
	void OnConfirm()
	{
		if(status != AttackStatus.Shooted)
		{
			return;
		}
		status = AttackStatus.Backing;
		StartCoroutine(Back());
	}

	//fb分享
	void OnShare()
	{
		if(status != AttackStatus.Shooted)
		{
			return;
		}
		try
		{
			if(!string.IsNullOrEmpty(JsonUtils.GetString(result, "srcname", string.Empty)))
			{
				FacebookDelegate.Share("wantedShare", FBCallBack, Utils.Hash("platformUid", currentIslandData.platformUid));
			}
			else if(defend)
			{
				FacebookDelegate.Share("defensed", FBCallBack, Utils.Hash("platformUid", currentIslandData.platformUid));
			}
			else if(island.data.buildingsStatus[goalBuildingIndex] == BuildingStatus.Damage)
			{
				FacebookDelegate.Share("damaged", FBCallBack, Utils.Hash("buildid", goalBuildingIndex, "platformUid", currentIslandData.platformUid));
			}
			else
			{
				FacebookDelegate.Share("destroyed", FBCallBack, Utils.Hash("buildid", goalBuildingIndex, "platformUid", currentIslandData.platformUid));
			}
		}
		catch(System.Exception e)
		{
			OnConfirm();
			Debug.LogError(e.StackTrace);
		}
	}

	void FBCallBack()
	{
		OnConfirm();
	}

	/// <summary>
	/// If args is null or not IslandData, the last target is reused; with neither, nothing happens.
	/// A running ShowIsland is stopped and restarted, so the newest data wins.
	/// </summary>
	void OnShowIsland(object args)
	{
		IslandData data = args as IslandData;
		if(data == null)
		{
			data = currentIslandData;
		}
		if(data == null)
		{
			return;
		}
		currentIslandData = data;
		if(showIslandCoroutine != null)
		{
			StopCoroutine(showIslandCoroutine);
			showIslandCoroutine = null;
		}
		showIslandCoroutine = StartCoroutine(ShowIsland());
	}

	void OnHideIsland(object args)
	{
		if(hideIslandCoroutine != null)
		{
			return;
		}
		hideIslandCoroutine = StartCoroutine(HideIsland());
	}

	/// <summary>
	/// Waits for any pending hide, then makes sure the island's asset bundle is loaded, unloading a
	/// different bundle this controller still holds. It builds the island if its data changed,
	/// shows it, and offers building selection once Prepare has reached Ready.
	/// </summary>
	IEnumerator ShowIsland()
	{
		if(currentIslandData != null)
		{
			int islandId = currentIslandData.islandId;
			string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;

			//如果已经开始使用动画(除非中途取消)
			if(hideIslandCoroutine != null)
			{
				yield return hideIslandCoroutine;
			}
			//如果没有预加载
			if(!Island.IsIslandLoaded(islandId))
			{
				//卸载不是要显示的
				if(assetBundleOperation != null && assetBundleOperation.assetBundleName != assetBundleName)
				{
					AssetBundleManager.UnloadAssetBundle(assetBundleOperation.assetBundleName, true);
					assetBundleOperation = null;
				}
				if(assetBundleOperation == null)
				{
					//如果需要解压
					if(Island.IsNeedDecompress(islandId))
					{
						//Attack中切换Island时解压，进度条会闪回等待页面
						//这里等待，非闲置状态控制进度条
						//如果解压时。不限制切换，那么卸载的会重新加载AssetBundle
						if(Island.DecompressBeforeReady)
						{
							// Which wait applies depends on Island.DecompressBeforeReady: either
							// just the busy window after the attack starts, or until Prepare has
							// reached Ready.
							while(busy)
							{
								yield return 0;
							}
						}
						else
						{
							while(status != AttackStatus.Ready)
							{
								yield return 0;
							}
						}
					}
					assetBundleOperation = AssetBundleManager.LoadAssetBundle(assetBundleName);
					Island.CacheAssetBundle(islandId);
				}
			}
			bool shouldShowLoading = Island.ShouldShowLoading(islandId);
			// Loading progress and retries are handled only in Ready, so the loading panel stays
			// hidden during Prepare's cannon animation. If the island is already loaded the loop
			// is skipped.
			while(!Island.IsIslandLoaded(islandId))
			{
				if(status == AttackStatus.Ready)
				{
					if(shouldShowLoading)
					{
						islandLoading.progress = assetBundleOperation.progress;
						islandLoading.gameObject.SetActive(true);
					}
					if(assetBundleOperation.isDone && !string.IsNullOrEmpty(assetBundleOperation.error))
					{
						// After a failed load it waits 3 s, unloads, and requests the bundle
						// again; the loop keeps going until the island is loaded.
						yield return new WaitForSeconds(3);
						AssetBundleManager.UnloadAssetBundle(assetBundleName, false);
						assetBundleOperation = AssetBundleManager.LoadAssetBundle(assetBundleName);
					}
				}
				yield return 0;
			}
			islandLoading.gameObject.SetActive(false);
			
			while(busy)
			{
				yield return 0;
			}
			attackTargetPanel.ShowPlayerInfo();
			// A reference comparison. After Deactivate sets island.data to null, each new attack's
			// freshly parsed data rebuilds the island.
			if(currentIslandData != island.data)
			{
				island.data = currentIslandData;
				yield return StartCoroutine(island.CreatIsland());
			}
			yield return StartCoroutine(island.Show());
			// The selection menu appears only after Prepare finishes, even when the island loads
			// faster.
			while(status != AttackStatus.Ready)
			{
				yield return 0;
			}
			
			attackSelect.Show(island.data);
		}
		else
		{
			FatalError("currentIslandData is null.");
		}
	}

	IEnumerator HideIsland()
	{
		islandLoading.gameObject.SetActive(false);
		attackSelect.Hide();
		yield return StartCoroutine(island.Hide());
		hideIslandCoroutine = null;
	}

	//引导阶段，攻击之后2秒为不可慢操作，这里没有重复取消，为了切换island不加载失败
	IEnumerator SetBusy()
	{
		busy = true;
		yield return new WaitForSeconds(2.5f);
		busy = false;
	}
	
	/// <summary>
	/// Masks input, waits for Initialize, and clears leftovers with Deactivate before switching the
	/// rig on. It then runs Prepare and, through the "AttackShowIsland" event, ShowIsland at the
	/// same time. "fireTarget" is parsed into a new IslandData each time.
	/// </summary>
	IEnumerator Attack(object args)
	{
		EventCenter.Invoke("MaskActive", true);
		yield return 0;
		if(!isInitialized)
		{
			Debug.LogWarning("Attack initialize is too slow.");
		}
		while(!isInitialized)
		{
			yield return 0;
		}
		
		JsonData json = args as JsonData;
		Deactivate();
		attack.gameObject.SetActive(true);

		status = AttackStatus.Prepare;
		StartCoroutine(Prepare(json));
		// busy lasts 2.5 s from here whatever else happens.
		StartCoroutine(SetBusy());
		IslandData data = new IslandData();
		data.Parse(json["fireTarget"]);
		EventCenter.Invoke("AttackShowIsland", data);
	}

	/// <summary>
	/// Moves the wheel button 3 units below rest over 0.5 s, then back after a 2 s delay over
	/// another 0.5 s. The return tween is not stored, so killing btnTweener does not stop it.
	/// </summary>
	void MoveDownWheelBtn()
	{
		if(btnWheel == null)
		{
			return;
		}
		Vector3 pos = btnPosition;
		pos.y -= 3;
		if(btnTweener != null)
		{
			HOTween.Kill(btnTweener);
		}
		btnTweener = HOTween.To(btnWheel, 0.5f, new TweenParms().Prop("localPosition", pos).Ease(EaseType.Linear).OnComplete(p=>
		    {
				HOTween.To(btnWheel, 0.5f, new TweenParms().Prop("localPosition", btnPosition).Ease(EaseType.Linear).Delay(2));
			}));
	}

	/// <summary>
	/// Turns the cannon toward the chosen building. The target direction is taken in the cannon
	/// parent's local space, and atan(x / z) in degrees is added to the attack yaw. For example, a
	/// direction of (1, _, 1) adds 45 degrees.
	/// </summary>
	IEnumerator TakeAim()
	{
		Vector3 goalLocalPosition = Island.GetBombConfig(currentIslandData.islandId, goalBuildingIndex);
		Vector3 goalPosition = this.transform.TransformPoint(goalLocalPosition);
		Vector3 cannonEulerAngles = cannonAttackEulerAngles;
		Vector3 direction = goalPosition - cannon.position;
		direction = cannon.parent.InverseTransformVector(direction);
		cannonEulerAngles.y += Mathf.Rad2Deg * Mathf.Atan(direction.x / direction.z);
		HOTween.To(cannon, 0.15f, new TweenParms().Prop("localEulerAngles", cannonEulerAngles));
		cannonAnimation.Play("TakeAim");
		yield return new WaitForSeconds(cannonAnimation["TakeAim"].length);
		// Shoot fires from here only if the request has already returned.
		isAimCompleted = true;
		StartCoroutine(Shoot());
	}

	void OnDefend(object args)
	{
		// The "AttackDefend" event counts only while the shell is flying; in any other state it is
		// ignored.
		if(status != AttackStatus.Flying)
		{
			return;
		}
		Defend();
	}

	/// <summary>
	/// The loading sequence: the target panel shows with clicks blocked, and the cannon rises to
	/// its load position. The shell drops in, the camera switches to attack view, and the shell is
	/// hidden inside the cannon. The cannon then climbs to its attack pose and the flame lights.
	/// Ready is set only after the camera transition has also finished.
	/// </summary>
	IEnumerator Prepare(JsonData json)
	{
		StartCoroutine(attackTargetPanel.Show(json["fireTarget"], 2f));
		attackTargetPanel.canvasGroup.blocksRaycasts = false;
		MoveDownWheelBtn();

		//炮筒
		cannon.transform.localPosition = cannonInitialPosition;
		HOTween.To(cannon, 0.5f, new TweenParms().Prop("localPosition", cannonLoadPosition));
		cannonAnimation.Play("Load");
		yield return new WaitForSeconds(0.3f);

		ResetShell();
		shell.eulerAnglesVelocity = Vector3.left * rotate1;
		HOTween.To(shell.transform, 0.3f, new TweenParms().Prop("localPosition", shellLoadPosition));
		yield return new WaitForSeconds(0.3f);

		//切换视角
		Coroutine cameraCoroutine = StartCoroutine(Global.camera.Play(CameraStatus.Attack, 0.0f));
		EventCenter.Invoke("MaskActive", false);
		yield return new WaitForSeconds(0.3f);
		
		//弹壳掉落
		HOTween.To(shell, 0.1f, new TweenParms().Prop("eulerAnglesVelocity", Vector3.left * 5));
		HOTween.To(shell.transform, 0.2f, new TweenParms().Prop("localScale", shellScale + Vector3.up * shellScale.y * 0.3f));
		
		yield return new WaitForSeconds(0.15f);
		// Fall time comes from d = a·t²/2, so t = sqrt(2|d| / |a|). For a distance of -0.4 and a =
		// -20, t = sqrt(0.04) = 0.2 s.
		float distance = shellLoadedPosition.y - shell.transform.localPosition.y;
		Vector3 force = Vector3.down * 20;
		float dropTime = Mathf.Sqrt(Mathf.Abs(2 * distance / force.y));
		shell.force = force;
		
		yield return new WaitForSeconds(dropTime);
		shell.eulerAnglesVelocity = Vector3.zero;
		
		//脱落(炮筒下落，与弹壳无关,渗判断弹壳位置后)
		cannonAnimation.Play("LoadBack");
		AudioPlayer.Play("AttackSparkBlowOut.mp3");
		// Time of five frames of LoadBack, e.g. 5/30 ≈ 0.167 s at 30 fps. The shell is hidden at
		// that point, and the rest of the clip is waited out afterward.
		float animationTime = 5 * 1.0f / cannonAnimation["LoadBack"].clip.frameRate;
		
		yield return new WaitForSeconds(animationTime);
		shell.force = Vector3.zero;
		shell.transform.localPosition = shellShootPosition;
		shell.transform.localScale = shellScale;
		shell.transform.localEulerAngles = Vector3.zero; 
		shell.transform.SetParent(cannon);
		shell.gameObject.SetActive(false);
		HOTween.To(cannon, 2, new TweenParms().Prop("localPosition", cannonAttackPosition).Prop("localEulerAngles", cannonAttackEulerAngles));
		
		yield return new WaitForSeconds(cannonAnimation["LoadBack"].length - animationTime);

		attackFlame.SetActive(true);
		yield return cameraCoroutine;
		status = AttackStatus.Ready;
		attackTargetPanel.canvasGroup.blocksRaycasts = true;
	}
	
	/// <summary>
	/// Posts the target uid, tab and 1-based building id. ret 1 is a hit and ret 0 a defended shot.
	/// Any other ret ends the attack through FatalError. A missing reply rewinds the cannon and
	/// shows the selection again so the player can choose again.
	/// </summary>
	IEnumerator RequestShoot()
	{
		// Refuses a second concurrent request, and any request without a target.
		if(requesting || currentIslandData == null)
		{
			Debug.LogError(string.Format("Can not request shoot. requesting: {0}  currentIslandData: {1}", requesting, currentIslandData == null));
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("puid", currentIslandData.uid);
		form.AddField("tab", currentIslandData.attackTargetTab);
		form.AddField("id", (goalBuildingIndex + 1));
		HTTPOperation operation = HTTP.Submit("userweapon/attack/", form);
		requesting = true;
		yield return StartCoroutine(operation);
		requesting = false;
		JsonData json = operation.GetJsonData();
		
		if(json != null && json.Keys.Contains("ret"))
		{
			int ret = JsonUtils.GetInt(json, "ret", int.MinValue);
			if(ret == 0 || ret == 1)
			{
				result = json;
				defend = ret == 0 ? true : false;
				isPetDefend = defend && json.Keys.Contains("petId");
				currentIslandData.platformUid = JsonUtils.GetString(json, "siteuid", string.Empty);
				HardCode.Shield(ref defend, ref isPetDefend);
				
				// Shoot fires from here only if aiming has already finished; otherwise TakeAim's
				// own call fires.
				StartCoroutine(Shoot());
				Global.userData.__money = JsonUtils.GetLong(json, "money");
				
				//出现log
				EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));
			}
			else
			{
				status = AttackStatus.Ready;
				FatalError("Request failed.");
			}
		}
		else
		{
			status = AttackStatus.Ready;
			NetUtils.BadNetwork();
			
			//回去
			while(!isAimCompleted)
			{
				yield return 0;
			}
			isAimCompleted = false;
			cannonAnimation.Play("Back");
			Tweener t = HOTween.To(cannon, 0.3f, new TweenParms().Prop("localEulerAngles", cannonAttackEulerAngles));
			if(cannonAnimation["Back"].normalizedTime < 1 || ! t.isComplete)
			{
				yield return 0;
			}
			
			EventCenter.Invoke("UIMainToggle", Utils.Hash("show", false));
			StartCoroutine(attackTargetPanel.Show(null, Config.MainUITweenDuration));
			attackTargetPanel.canvasGroup.blocksRaycasts = true;
			attackSelect.Show(island.data);
		}
	}

	/// <summary>
	/// Called from both TakeAim and RequestShoot; it passes only when aiming is done, no request is
	/// pending and status is still Shooting. It waits 10 frames, turns off the flame, and waits 10
	/// more before launching, about 0.33 s each at 30 fps.
	/// </summary>
	IEnumerator Shoot()
	{
		if(!isAimCompleted || requesting || status != AttackStatus.Shooting)
		{
			yield break;
		}

		cannonAnimation.Play("Shoot");
		float frameRate = cannonAnimation["Shoot"].clip.frameRate;
		yield return new WaitForSeconds(10 * 1.0f / frameRate);
		attackFlame.SetActive(false);
		yield return new WaitForSeconds(10 * 1.0f / frameRate);
		StartCoroutine(LaunchShell());
	}

	/// <summary>
	/// Ballistic launch under gravity -10 with the apex at y 0.25. Example: shell at y -0.55 gives
	/// riseTime sqrt(2·-0.8/-10) = 0.4 s and vy = 2·0.8/0.4 = 4. A goal at y -1.55 adds sqrt(0.36)
	/// = 0.6 s, so flyTime = 1.0 s. The horizontal speeds cover dx and dz in that time.
	/// </summary>
	IEnumerator LaunchShell()
	{
		status = AttackStatus.Flying;
		Vector3 goalLocalPosition = Island.GetBombConfig(currentIslandData.islandId, goalBuildingIndex);
		Vector3 goalPosition = this.transform.TransformPoint(goalLocalPosition);
		Vector3 shellPosition = shell.transform.position;
		float shellMaxY = 0.25f;
		
		Vector3 shellForce = new Vector3(0, -10, 0);
		Vector3 velocity = Vector3.zero;
		float riseTime = Mathf.Sqrt(2 * (shellPosition.y - shellMaxY) / shellForce.y);
		velocity.y = 2 * (shellMaxY - shellPosition.y) / riseTime;
		
		float flyTime = riseTime + Mathf.Sqrt(2 * (goalPosition.y - shellMaxY) / shellForce.y);
		
		velocity.x = (goalPosition.x - shellPosition.x) / flyTime;
		velocity.z = (goalPosition.z - shellPosition.z) / flyTime;
		
		//起始
		cannonBomb.gameObject.SetActive(true);
		cannonBomb.transform.position = shell.transform.position;
		cannonBomb.transform.eulerAngles = shell.transform.eulerAngles;
		shell.transform.SetParent(attack);
		shell.gameObject.SetActive(true);
		shell.force = shellForce;
		shell.eulerAnglesVelocity = Vector3.left * rotate2;
		//射向
		shell.lookAtFactor = new Vector3(0.08f, 0.08f, 1);
		shell.velocity = velocity;
		shellFlyAudioId = AudioPlayer.Play("AttackCannonWhistle.mp3");
		// Detached from the camera so the rig stays in place in the world while the camera follows
		// the shell.
		attack.SetParent(null);

		StartCoroutine(CameraFollowShell(defend ? 0.15f : 0.1f));

		//分成防御与非防御做
		if(! defend)
		{
			shell.colliderEnabled = false;
			float stopAheadTime = 0.15f;
			yield return new WaitForSeconds(flyTime - stopAheadTime);
			Global.camera.StopFollow();
			yield return new WaitForSeconds(stopAheadTime);
			island.data.buildingsStatus[goalBuildingIndex]++;
			PlayBuildingBomb(Island.GetBombConfig(currentIslandData.islandId, goalBuildingIndex));
			shell.gameObject.SetActive(false);
			StartCoroutine(island.CreatBuilding(goalBuildingIndex, true));
			Global.userData.ResumeMoney();
			StartCoroutine(Global.camera.Shake(0.4f));
			AudioPlayer.Stop(shellFlyAudioId);
			FlyComplete();
		}
		else
		{
			// Defended path. The collider is enabled so the shell can meet the shield, which is
			// fitted around the target building and shown when the shell reaches its apex. The
			// rest happens in Defend through the "AttackDefend" event.
			shell.colliderEnabled = true;
			island.shield.TransformScale(island.GetBuilding(goalBuildingIndex), goalLocalPosition);
			yield return new WaitForSeconds(riseTime);
			island.shield.gameObject.SetActive(true);
		}
	}

	IEnumerator CameraFollowShell(float delay)
	{
		yield return new WaitForSeconds(delay);
		Global.camera.Follow(shell.follower);
	}

	/// <summary>
	/// Takes a pooled explosion, registers it to return to the pool when it is deactivated, and
	/// places it in the island's local space.
	/// </summary>
	void PlayBuildingBomb(Vector3 localPosition)
	{
		GameObject bomb = Effects.buildingBombPool.Retrive();
		Effects.buildingBombPool.RecycleOnDeactive(bomb);
		bomb.gameObject.SetActive(true);
		bomb.transform.SetParent(island.transform);
		bomb.transform.localPosition = localPosition;
	}

	/// <summary>
	/// Throws the shell back from the shield. The direction runs from the island centre to the
	/// shell, with its elevation capped at 70 degrees: tan 70 ≈ 2.747, so at a horizontal distance
	/// of 1, y is capped at 2.747. The new velocity is 60% of the incoming speed along that
	/// direction minus 10% of the incoming velocity.
	/// </summary>
	void Defend()
	{
		island.shield.breakPosition = island.transform.InverseTransformPoint(shell.transform.position);
		island.shield.PlayBomb();
		AudioPlayer.Stop(shellFlyAudioId);
		AudioPlayer.Play("AttackShieldCrack.mp3");
		Global.userData.ResumeMoney();
		
		Vector3 velocity = (shell.transform.position - island.transform.position);
		float maxAngle = 70;
		float anglePow = Mathf.Tan(Mathf.Deg2Rad * maxAngle);
		float distancePow = Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.z, 2));
		if(velocity.y > distancePow * anglePow)
		{
			velocity.y = distancePow * anglePow;
		}
		
		velocity = velocity.normalized * shell.velocity.magnitude * 0.6f - shell.velocity * 0.1f;
		shell.velocity = velocity;
		shell.eulerAnglesVelocity = Vector3.zero;
		FlyComplete(true);
	}

	/// <summary>
	/// Entering Shooted is what lets OnConfirm and OnShare act. The cannon returns to its attack
	/// angle, and CameraBack is stored so Back can wait on it.
	/// </summary>
	void FlyComplete(bool isDefend = false)
	{
		status = AttackStatus.Shooted;
		Global.camera.StopFollow();
		cannonAnimation.Play("Back");
		HOTween.To(cannon, 0.3f, new TweenParms().Prop("localEulerAngles", cannonAttackEulerAngles));

		cameraBackCoroutine = StartCoroutine(CameraBack(isDefend));
	}

	/// <summary>
	/// Key priority: bounty (non-empty "srcname"), pet defence, shield defence, damaged, destroyed.
	/// The placeholders take the reward, the owner's nick, the building name, the "srcname" friend
	/// and the "tongjiReward" amount.
	/// </summary>
	string GetAttackText()
	{
		string key;
		string text = Language.GetText("Common.buildingName" + goalBuildingIndex);
		string name = JsonUtils.GetString(result, "srcname", string.Empty);
		if(!string.IsNullOrEmpty(name))
		{
			key = "Island.wanted";
		}
		else if(isPetDefend)
		{
			key = "Island.petDefend";
		}
		else if(defend)
		{
			key = "Island.defend";
		}
		else if(island.data.buildingsStatus[goalBuildingIndex] == BuildingStatus.Damage)
		{
			key = "Island.damage";
		}
		else
		{
			key = "Island.destory";
		}
		
		return Language.GetText(key).Replace("{MONEY}", Utils.FormatNum(JsonUtils.GetInt(result, "reward", 0))).Replace("{NAME}", island.data.nick).Replace("{ITEM}", text).Replace("{FRIEND}", name).Replace("{WANTED_MONEY}", Utils.FormatNum(JsonUtils.GetLong(result, "tongjiReward")));
	}

	/// <summary>
	/// Holds on the impact for 2 s and brings the camera back. It then shows the target user and,
	/// 0.3 s later, the result panel.
	/// </summary>
	IEnumerator CameraBack(bool isDefend = false)
	{
		yield return new WaitForSeconds(2);
		yield return StartCoroutine(Global.camera.FollowBack());
		cameraBackCoroutine = null;

		attackTargetUser.data = attackTargetPanel.currentTargetUser;
		attackTargetUser.Show(isDefend, isPetDefend);

		yield return new WaitForSeconds(0.3f);

		ShowConfirm();
	}

	/// <summary>
	/// The text stays empty when there is no server result. The share button needs a non-guest
	/// user, guide &lt;= 0 and sharing enabled. Icons: 4 for pet defence, 1 for shield defence, 3
	/// for a plain hit and 2 for a bounty hit.
	/// </summary>
	void ShowConfirm()
	{
		string text = string.Empty;
		if(result != null)
		{
			text = GetAttackText();
		}
		
		ConfirmParms p = new ConfirmParms();
		p.content = text;
		p.showShare = !Global.isGuest && Global.userData.guide <= 0 && Config.shareEnabled;
		p.OnConfirm = OnConfirm;
		p.OnShare = OnShare;
		if(defend)
		{
			p.iconIndex = isPetDefend ? 4 : 1;
		}
		else if(string.IsNullOrEmpty(JsonUtils.GetString(result, "srcname", string.Empty)))
		{
			p.iconIndex = 3;
		}
		else
		{
			p.iconIndex = 2;
		}

		ConfirmPanel.Show(p);
	}

	/// <summary>
	/// Waits for any running CameraBack, re-attaches the rig to the camera and lowers the cannon to
	/// its initial pose. It then returns the camera to Play mode, and only then goes Inactive and
	/// calls Deactivate.
	/// </summary>
	IEnumerator Back()
	{
		if(cameraBackCoroutine != null)
		{
			yield return cameraBackCoroutine;
		}

		yield return new WaitForSeconds(0.3f);
		attack.SetParent(Global.camera.transform);
		yield return new WaitForSeconds(0.3f);
		HOTween.To(cannon, 0.5f, new TweenParms().Prop("localPosition", cannonInitialPosition).Prop("localEulerAngles", cannonInitialEulerAngles).Delay(0.25f));
		attackTargetUser.Hide();
		AudioPlayer.Play("AttackReturn.mp3");
		yield return StartCoroutine(Global.camera.Play(CameraStatus.Play, 0.0f));

		status = AttackStatus.Inactive;
		Deactivate();
	}

	/// <summary>
	/// Clears per-attack state, hides the UI and the island, unloads any bundle this controller
	/// holds, and stops show and hide coroutines. It runs at the start of Attack and at the end of
	/// Back.
	/// </summary>
	void Deactivate()
	{
		//攻击物件
		attack.gameObject.SetActive(false);
		islandLoading.gameObject.SetActive(false);
		result = null;
		requesting = false;
		isAimCompleted = false;
		goalBuildingIndex = -1;
		
		island.data = null;
		StartCoroutine(attackTargetPanel.Hide());
		attackSelect.Hide();
		if(attackFlame != null)
		{
			attackFlame.SetActive(false);
		}
		if(assetBundleOperation != null)
		{
			AssetBundleManager.UnloadAssetBundle(assetBundleOperation.assetBundleName, true);
			assetBundleOperation = null;
		}
		if(hideIslandCoroutine != null)
		{
			StopCoroutine(hideIslandCoroutine);
			hideIslandCoroutine = null;
		}
		if(showIslandCoroutine != null)
		{
			StopCoroutine(showIslandCoroutine);
			showIslandCoroutine = null;
		}
		StartCoroutine(island.Hide(false));
		currentIslandData = null;
	}

	/// <summary>
	/// Starts Back unless the attack is already returning or idle, so repeated errors don't stack
	/// returns.
	/// </summary>
	void FatalError(string message)
	{
		Debug.LogError(message);
		if(status != AttackStatus.Backing && status != AttackStatus.Inactive)
		{
			StartCoroutine(Back());
		}
	}

	/// <summary>
	/// Usual order: Inactive, Prepare, Ready, Shooting, Flying, Shooted, Backing, Inactive, with
	/// Shooting falling back to Ready when a request fails. The setter broadcasts "AttackStatus"
	/// only when the value actually changes.
	/// </summary>
	private AttackStatus mStatus;
	private AttackStatus status
	{
		get
		{
			return mStatus;
		}
		set
		{
			if(value != mStatus)
			{
				mStatus = value;
				EventCenter.Invoke("AttackStatus", mStatus);
			}
		}
	}
}
