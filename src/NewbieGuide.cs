/*
 * Runs the newbie tutorial through a single MonoBehaviour instance that is loaded from a Resources
 * prefab. When "GameStart" fires, it subscribes to the camera, attack, steal, island, energy and
 * logout events and starts a coroutine that works through the user's current guide step: it shows
 * texts, click and swipe hints and masks, then waits on camera status, wheel state and the attack
 * and steal status until the step number changes. Other code reports UI state through the static
 * InvokeEvent, and registers mask and click targets under string keys that the steps look up. A
 * separate coroutine, started by InitializePetGuide, walks the player through hatching a pet egg
 * (with a server request that is retried until it succeeds) and the first pet interactions.
 * Per-user "already guided" flags are cached in statics and persisted in PlayerPrefs under keys
 * that include the uid, and Reset restores all static state on logout or destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lean;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Mogo.Util;

public class NewbieGuide : MonoBehaviour {

    public const float wheelAnimationPauseTime = 3f;
    /// <summary>
    /// The one live instance. The static entry points return early or wait while it is null, and
    /// Reset clears it so a later Initialize creates a new one.
    /// </summary>
    static NewbieGuide mInstance;
    public Canvas canvas;
    public GuideMask mask;
    public GuideText texts;
    public GuideClick click;
    public GuideSwipe swipe;
    public WheelMask wheelMask;
    public GuideMask topMask;
    public RectTransform maskNormalTop;

    PetGuide pet = null;

    /// <summary>
    /// These static flags outlive the instance. Reset puts all of them back to their defaults, and
    /// petGuiding stays true only while the PetGuide coroutine is between its start and its end.
    /// </summary>
    public static bool clickAndSwipeEnabled = true;
    public static bool wheelButtonEnabled = true;
    public static bool buildButtonEnabled = true;
    public static bool petGuiding = false;
    /// <summary>
    /// Registries keyed by name, filled by SetClickTarget and SetMaskTarget. The steps read them
    /// with the indexer, so a key must be registered before its step runs, or the Dictionary lookup
    /// throws KeyNotFoundException.
    /// </summary>
    static Dictionary<string, GuideClickTarget> clickTargets = new Dictionary<string, GuideClickTarget>();
    static Dictionary<string, GuideMaskTarget> maskTargets = new Dictionary<string, GuideMaskTarget>();
    /// <summary>
    /// Length in seconds of every FadeIn and FadeOut alpha tween.
    /// </summary>
    static float fadeDuration = 0.5f;

    /// <summary>
    /// The flags from here to petClickSuccess are written only by InvokeEventInternal and are
    /// polled frame by frame by the coroutines.
    /// </summary>
    bool wheelAnimationPause = false;
    bool wheelRotateFinished = false;
    bool buildActive = false;
    bool buildTweening = false;
    bool attackSelectActive = false;
    bool attackTabChanging = false;
    /// <summary>
    /// A value of -1 means no attack tab is selected. GuideRevenge treats any negative value as
    /// "still on the selection view".
    /// </summary>
    int attackTabIndex = -1;
    bool petWaitingClick = false;
    bool petWaitingResult = false;
    bool petClickSuccess = false;
    /// <summary>
    /// Updated from the "AttackStatus" and "StealStatus" events, which hand their payloads over by
    /// direct cast.
    /// </summary>
    AttackStatus attackStatus;
    StealStatus stealStatus;

    /// <summary>
    /// A value of -1 means the flag has not been read from PlayerPrefs yet. Otherwise it holds the
    /// cached 0 or 1.
    /// </summary>
    static int mIsGuidedToBuild = -1;
    static int mIsGuidedAttackFriends = -1;
    
    /// <summary>
    /// The -1 marks "not captured yet". SetWorldCanvasDistance stores the canvas's own
    /// planeDistance here on its first call.
    /// </summary>
    float worldCanvasNearPlane = -1f;
    float worldCanvasFarPlane = 3.8f;

    /// <summary>
    /// Creates the instance only when a guide is needed or force is set, and only if none exists
    /// yet, so repeated calls never load a second copy. The prefab loads asynchronously, so callers
    /// must yield on this coroutine before they use mInstance.
    /// </summary>
    public static IEnumerator Initialize(bool force = false) {
        if (!needGuide && !force) {
            yield break;
        }
        if (mInstance == null) {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/NewbieGuide");
            yield return request;
            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            go.name = typeof(NewbieGuide).ToString();
            mInstance = go.GetComponent<NewbieGuide>();
        }
    }

    static int mIsPetGuided = -1;
    /// <summary>
    /// A tri-state cache. While the uid is 0 the getter returns false without caching and the
    /// setter does nothing. For uid 42, the key is "PetGuide.isGuided42", and the setter saves
    /// PlayerPrefs right away.
    /// </summary>
    public static bool isPetGuided {
        get {
            if (mIsPetGuided == -1 && Global.userData.uid != 0) {
                string key = "PetGuide.isGuided" + Global.userData.uid;
                mIsPetGuided = PlayerPrefs.GetInt(key, 0);
            }
            return mIsPetGuided == 1;
        }
        set {
            if (Global.userData.uid == 0) {
                return;
            }
            mIsPetGuided = value ? 1 : 0;
            string key = "PetGuide.isGuided" + Global.userData.uid;
            PlayerPrefs.SetInt(key, mIsPetGuided);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// When a guide is needed, something else is expected to create the instance, so this polls
    /// every frame until it appears and gives up if the game goes back to Entering. Otherwise it
    /// forces Initialize itself. The PetGuide prefab is loaded only once.
    /// </summary>
    public static IEnumerator InitializePetGuide() {
        if (mInstance == null) {
            if (needGuide) {
                while(mInstance == null) {
                    if (Global.gameStatus == GameStatus.Entering) {
                        yield break;
                    }
                    yield return 0;
                }
            } else {
                yield return CoroutineProxy.Start(Initialize(true));
            }
        }
        if (mInstance.pet == null) {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/PetGuide");
            yield return request;
            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            go.name = typeof(PetGuide).ToString();
            mInstance.pet = go.GetComponent<PetGuide>();
        }
        
        // Started on the instance, so the coroutine stops if that instance is destroyed.
        mInstance.StartCoroutine(mInstance.PetGuide());
    }

    /// <summary>
    /// Only "GameStart" is subscribed here. The other listeners are added in OnGameStart, so events
    /// before the game starts are not tracked.
    /// </summary>
    void Start() {
        canvas.gameObject.SetActive(true);
        click.gameObject.SetActive(true);
        swipe.gameObject.SetActive(true);
        texts.gameObject.SetActive(true);
        mask.gameObject.SetActive(false);
        topMask.gameObject.SetActive(false);
        wheelMask.gameObject.SetActive(false);
        EventCenter.AddListener("GameStart", OnGameStart);
    }

    void AddListeners() {
        EventCenter.AddListener("CameraStatus", OnCameraStatus);
        EventCenter.AddListener("AttackStatus", OnAttackStatus);
        EventCenter.AddListener("StealStatus", OnStealStatus);
        EventCenter.AddListener("NewIsland", OnNewIsland);
        EventCenter.AddListener("NoEnergy", OnNoEnergy);
        EventCenter.AddListener("Logout", OnLogout);
    }

    /// <summary>
    /// It must remove exactly the handlers AddListeners added, because OnLogout and OnDestroy both
    /// call it.
    /// </summary>
    void RemoveListeners() {
        EventCenter.RemoveListener("CameraStatus", OnCameraStatus);
        EventCenter.RemoveListener("AttackStatus", OnAttackStatus);
        EventCenter.RemoveListener("StealStatus", OnStealStatus);
        EventCenter.RemoveListener("NewIsland", OnNewIsland);
        EventCenter.RemoveListener("NoEnergy", OnNoEnergy);
        EventCenter.RemoveListener("Logout", OnLogout);
    }

    void OnDestroy() {
        RemoveListeners();
        Reset();
    }

    void OnLogout(object args) {
        RemoveListeners();
        Reset();
    }

    /// <summary>
    /// Replaces the target dictionaries with new empty ones rather than keeping old entries.
    /// Setting the per-user caches back to -1 makes the next uid read its own PlayerPrefs values.
    /// </summary>
    void Reset() {
        clickAndSwipeEnabled = true;
        wheelButtonEnabled = true;
        buildButtonEnabled = true;
        petGuiding = false;
        clickTargets = new Dictionary<string, GuideClickTarget>();
        maskTargets = new Dictionary<string, GuideMaskTarget>();
        if (wheelMask != null) {
            Destroy(wheelMask);
        }
        mInstance = null;
        mIsGuidedAttackFriends = -1;
        mIsGuidedToBuild = -1;
        mIsPetGuided = -1;
        Debug.Log("Reset");
    }

    /// <summary>
    /// Drives the recurring hints outside the scripted moments. It does nothing unless the game is
    /// Playing and the camera is not on the pet. During the pet guide it only hides hints while the
    /// camera is moving between views. Show is called only when a hint is hidden, so the hint is
    /// not restarted every frame.
    /// </summary>
    void Update() {
        if (Global.gameStatus != GameStatus.Playing) {
            return;
        }
        if (cameraStatus == CameraStatus.Pet) {
            return;
        }
        if (petGuiding) {
            if (cameraStatus == CameraStatus.ToIsland || cameraStatus == CameraStatus.ToPlay || 
                cameraStatus == CameraStatus.Pet2Island || cameraStatus == CameraStatus.Island2Pet) {
                click.Hide();
                swipe.Hide();
            }
            return;
        }
        // Every hint is hidden during the FreeEnergy step, while a menu is open, while hints are
        // disabled, while the camera is moving to the island or to play, on any island other than
        // 1, and once the island is completed.
        if (guide == GuideStep.FreeEnergy || UIMenu.isShow || !clickAndSwipeEnabled ||
            cameraStatus == CameraStatus.ToIsland || cameraStatus == CameraStatus.ToPlay || islandId != 1 ||
            Global.islandData.isCompleted) {
            click.Hide();
            swipe.Hide();
        } else if ((guide > 2 && guide < 15) || guide == 0) {
            if (cameraStatus == CameraStatus.Play) {
                if (!wheelBusy) {
                    // The build hint takes priority over the wheel hint. The wheel hint also needs
                    // guide > 0, so players who have finished the guide (guide 0) never get it
                    // here.
                    if (needGuideToBuild) {
                        if (swipe.hidden) {
                            swipe.Show(true, 2);
                        }
                        click.Hide();
                    } else if (Global.wheelData.energy > 0 && Global.userData.guide > 0) {
                        if (click.hidden) {
                            click.Show(clickTargets["Wheel"], 2);
                        }
                        swipe.Hide();
                    } else {
                        swipe.Hide();
                        click.Hide();
                    }
                } else {
                    click.Hide();
                    swipe.Hide();
                }
            } else if (cameraStatus == CameraStatus.Island) {
                // On the island, nothing to build means a swipe back to play, and something to
                // build means pointing at the build button. The click hint also requires an
                // unfinished guide.
                if (UIIslandUpgrade.canBuildNum <= 0 && !Global.isPopup && !Global.camera.focusing) {
                    if (swipe.hidden) {
                        swipe.Show(false, 2);
                    }
                } else {
                    swipe.Hide();
                }

                if (UIIslandUpgrade.canBuildNum > 0 && !Global.isPopup && guide > 0 && !Global.camera.focusing) {
                    if (click.hidden) {
                        click.Show(clickTargets["BuildButton"], 2);
                    }
                } else {
                    click.Hide();
                }
            }
        }
    }
    
    /// <summary>
    /// A one-shot handler: it unsubscribes itself, so a second "GameStart" is ignored. Past step 1
    /// the main UI is shown, and at steps 1 and 2 the player's island is hidden.
    /// </summary>
    void OnGameStart(object args) {
        EventCenter.RemoveListener("GameStart", OnGameStart);
        AddListeners();
        
        if (guide > 0) {
            if (guide > 1) {
                EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));
            }
            if (guide <= 2) {
                StartCoroutine(Global.selfIsland.Hide(false));
            }
            StartCoroutine(Guide());
        }
    }

    /// <summary>
    /// Each pass handles the current step, then waits until the guide value changes before looping.
    /// A value that matches no case simply waits for the next change. When the guide reaches 0, the
    /// menu button and the main buy entry are restored.
    /// </summary>
    IEnumerator Guide() {
        while (guide > 0) {
            int mGuide = guide;
            switch (guide) {
                // The mask blocks input for half a second, then the guide points at the wheel. It
                // waits for the spin to start (wheelBusy) and then for WheelRotateFinished. The
                // do-while always yields at least one frame before it checks.
                case GuideStep.Welcome:
                    EventCenter.Invoke("HideWheel", false);
                    EventCenter.Invoke("MaskActive", true);
                    yield return new WaitForSeconds(0.5f);
                    EventCenter.Invoke("MaskActive", false);
                    texts.Show(texts.welcome, true, 0);
                    click.Show(clickTargets["Wheel"], 1);
                    while (!wheelBusy) {
                        yield return 0;
                    }
                    EventCenter.Invoke("HideWheel", true);
                    texts.Hide(true, 0);
                    click.Hide();
                    do {
                        yield return 0;
                    } while (!wheelRotateFinished);
                    break;

                // The wheel is locked until the player reaches the island. The steps are: swipe to
                // the island with the Money area kept visible above the mask, tap the build
                // button, buy a building (the step changes only when the guide value moves past
                // Build), then swipe back to play. buildButtonEnabled stays false from the buy
                // prompt until the swipe to play.
                case GuideStep.Build:
                    wheelButtonEnabled = false;
                    EventCenter.Invoke("MaskActive", true);
                    while (wheelBusy) {
                        yield return 0;
                    }
                    yield return new WaitForSeconds(0.5f);
                    EventCenter.Invoke("MaskActive", false);
                    SetTopMaskActive(true);
                    topMask.target = maskTargets["Money"];
                    mask.Show();
                    texts.Show(texts.toBuild, true, 0);
                    swipe.Show(true, 1);
                    while (cameraStatus != CameraStatus.ToIsland) {
                        yield return 0;
                    }
                    texts.Hide(true, 0);
                    mask.Hide();
                    while (cameraStatus != CameraStatus.Island) {
                        yield return 0;
                    }
                    wheelButtonEnabled = true;
                    EventCenter.Invoke("MaskActive", true);
                    texts.Show(texts.island, true, 0.2f);
                    yield return StartCoroutine(Global.selfIsland.Show(true));
                    yield return new WaitForSeconds(1);
                    click.Show(clickTargets["BuildButton"], 0);
                    EventCenter.Invoke("MaskActive", false);
                    // buildActive and buildTweening come from the BuildActive events. The guide
                    // waits for the panel to open and for its tween to finish before it places the
                    // buy mask.
                    while (!buildActive) {
                        yield return 0;
                    }
                    click.Hide();
                    texts.Hide(false, 0);
                    EventCenter.Invoke("MaskActive", true);
                    while (buildTweening) {
                        yield return 0;
                    }
                    buildButtonEnabled = false;
                    yield return new WaitForSeconds(0.2f);
                    topMask.target = maskTargets["Money"];
                    mask.target = maskTargets["BuyBuilding"];
                    mask.Show();
                    texts.Show(texts.buyBuilding, false, 0);
                    EventCenter.Invoke("MaskActive", false);
                    click.Show(clickTargets["BuyBuilding"], 0.5f);
                    while (guide == GuideStep.Build) {
                        yield return 0;
                    }
                    mask.Hide();
                    click.Hide();
                    texts.Hide(false, 0);
                    texts.Show(texts.toPlay, true, 1.5f);
                    // It waits until the build panel is closed and the camera has stopped focusing
                    // before it hints the swipe to play.
                    while (buildActive || Global.camera.focusing) {
                        yield return 0;
                    }
                    swipe.Show(false, 0.5f);
                    while (cameraStatus != CameraStatus.ToPlay) {
                        yield return 0;
                    }
                    texts.Hide(true, 0);
                    buildButtonEnabled = true;
                    SetTopMaskActive(false);
                    break;

                // Waits for the wheel animation pause that the WheelAnimationPause event reports.
                // The wheel mask is parented under the world canvas's adaptive transform so it
                // lines up with the wheel.
                case GuideStep.Energy:
                    while (!wheelAnimationPause) {
                        yield return 0;
                    }
                    texts.Show(texts.energy, true, 0);
                    wheelMask.transform.SetParent(Global.canvas.world.adaptive, false);
                    wheelMask.Show();
                    while (wheelAnimationPause) {
                        yield return 0;
                    }
                    texts.Hide(true, 0);
                    wheelMask.Hide(false);
                    break;

                // The friend and revenge tabs are disabled so only the default choice is offered.
                // Input is blocked until the selection panel shows, the hint stays until the
                // attack leaves Ready, and the tabs come back once the status is None again.
                case GuideStep.Attack:
                    EventCenter.Invoke("AttackFriendActive", false);
                    EventCenter.Invoke("AttackRevengeActive", false);
                    while (attackStatus != AttackStatus.Ready) {
                        yield return 0;
                    }
                    EventCenter.Invoke("MaskActive", true);
                    texts.Show(texts.attack, true, 0);
                    while (!attackSelectActive) {
                        yield return 0;
                    }
                    EventCenter.Invoke("MaskActive", false);
                    click.Show(clickTargets["AttackSelect"], 0);
                    while (attackStatus == AttackStatus.Ready) {
                        yield return 0;
                    }
                    texts.Hide(false, 0);
                    click.Hide();
                    while (attackStatus != AttackStatus.None) {
                        yield return 0;
                    }
                    EventCenter.Invoke("AttackFriendActive", true);
                    EventCenter.Invoke("AttackRevengeActive", true);
                    break;

                case GuideStep.Shield:
                    while (!wheelAnimationPause) {
                        yield return 0;
                    }
                    texts.Show(texts.shield, true, 0);
                    wheelMask.transform.SetParent(Global.canvas.world.adaptive, false);
                    wheelMask.Show();
                    while (wheelAnimationPause) {
                        yield return 0;
                    }
                    texts.Hide(true, 0);
                    wheelMask.transform.SetParent(canvas.transform, false);
                    wheelMask.Hide(false);
                    break;

                // After the spin, the wheel is locked until the camera is back in Play and idle.
                // Then it asks GuideServer to apply the scripted attack on the player.
                case GuideStep.BeAttacked:
                    do {
                        yield return 0;
                    } while (!wheelRotateFinished);
                    wheelButtonEnabled = false;
                    EventCenter.Invoke("MaskActive", true);
                    // Waits until the camera is in Play and the wheel has stopped before the mask
                    // is lifted.
                    while (cameraStatus != CameraStatus.Play || wheelBusy) {
                        yield return 0;
                    }
                    yield return new WaitForSeconds(0.5f);
                    EventCenter.Invoke("MaskActive", false);
                    wheelButtonEnabled = true;
                    GuideServer.SelfBeAttacked();
                    break;

                // Only the revenge tab is enabled. GuideRevenge runs alongside this step and never
                // ends by itself, so it is stopped here as soon as the attack leaves Ready.
                case GuideStep.Revenge:
                    EventCenter.Invoke("AttackFriendActive", false);
                    EventCenter.Invoke("AttackRevengeActive", true);
                    while (attackStatus != AttackStatus.Ready) {
                        yield return 0;
                    }
                    Coroutine attackCoroutine = StartCoroutine(GuideRevenge());
                    while (attackStatus == AttackStatus.Ready) {
                        yield return 0;
                    }
                    StopCoroutine(attackCoroutine);
                    texts.Hide(false, 0);
                    click.Hide();
                    while (attackStatus != AttackStatus.None) {
                        yield return 0;
                    }
                    EventCenter.Invoke("AttackFriendActive", true);
                    EventCenter.Invoke("AttackRevengeActive", true);
                    break;

                // The steal text is shown for at least 2 seconds, and it stays up until the steal
                // reaches Backing.
                case GuideStep.Steal:
                    while (stealStatus != StealStatus.Stole) {
                        yield return 0;
                    }
                    texts.Show(texts.steal, true, 0);
                    yield return new WaitForSeconds(2);
                    while (stealStatus != StealStatus.Backing) {
                        yield return 0;
                    }
                    texts.Hide(true, 0);
                    break;

                // Input stays blocked while the reward panel is prepared. Non-guests get
                // ConnectFBReward and guests get GuideFreeEnergy. The go != null loop relies on
                // Unity's overloaded null check to end once the returned panel object is
                // destroyed.
                case GuideStep.FreeEnergy:
                    do {
                        yield return 0;
                    } while (!wheelRotateFinished);
                    EventCenter.Invoke("MaskActive", true);
                    while (wheelBusy) {
                        yield return 0;
                    }
                    GameObject go;
                    if (!Global.isGuest) {
                        yield return StartCoroutine(ConnectFBReward.Initialize(true));
                        yield return new WaitForSeconds(0.5f);
                        go = ConnectFBReward.Show();
                    } else {
                        yield return StartCoroutine(GuideFreeEnergy.Initialize());
                        yield return new WaitForSeconds(0.5f);
                        go = GuideFreeEnergy.Show();
                    }
                    while (go != null) {
                        yield return 0;
                    }
                    EventCenter.Invoke("MaskActive", false);
                    break;
            }
            // This wait is what moves the loop on. Without it, the same case would run again at
            // once.
            while (mGuide == guide) {
                yield return 0;
            }
        }
        EventCenter.Invoke("UIMenuButtonToggle", Utils.Hash("show", true));
        EventCenter.Invoke("MainBuyActive", true);
    }
    /// <summary>
    /// Starts only once the main guide has finished (guide 0) and the player is Playing on an
    /// unlocked, uncompleted island with the pet config loaded.
    /// </summary>
    IEnumerator PetGuide() {
        while (Global.gameStatus != GameStatus.Playing || islandId < Config.UnlockPetIslandId || guide != 0 || Global.islandData.isCompleted || !Pet.configLoaded) {
            yield return 0;
        }
        petGuiding = true;
        wheelButtonEnabled = false;
        
        // Needs three frames in a row with nothing busy. The post-increment allows checks at 0, 1
        // and 2, and any busy frame resets the count to 0. For example, a popup on the second
        // frame restarts the count.
        int frameCount = 0;
        // Wait to stop corrent task
        while (frameCount++ < 3) {
            if (LoginTaskQueue.running ||
                (cameraStatus != CameraStatus.Play && cameraStatus != CameraStatus.Island) ||
                Global.isPopup || UIMenu.isShow || wheelBusy) {
                frameCount = 0;
            }
            yield return 0;
        }

        // Input is blocked through the mask and the main canvas stops taking raycasts for the rest
        // of the sequence.
        EventCenter.Invoke("MaskActive", true);
        PetIsland petIsland = Global.petIsland;
        Global.canvas.blocksRaycasts = false;
        yield return new WaitForSeconds(0.3f);

        mask.Show();
        yield return new WaitForSeconds(0.2f);
        
        pet.introduce.SetActive(true);
        if (cameraStatus == CameraStatus.Play) {
            yield return StartCoroutine(Global.camera.Play(CameraStatus.Island));
        }
        EventCenter.Invoke("MaskActive", false);
        swipe.Show(true, 1);
        while (cameraStatus != CameraStatus.Island2Pet) {
            yield return 0;
        }
        FadeOut(pet.introduce);
        mask.Hide();

        // The egg and its effects load one after another and are parented to the pet island. The
        // hatch and pet effects stay inactive until the hatch. The pet is moved 1000 units down so
        // it cannot be seen, and it is moved back at the hatch.
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/PetEgg");
        yield return request;
        GameObject egg = Instantiate(request.asset as GameObject) as GameObject;
        egg.transform.SetParent(petIsland.transform, false);
        Animator eggAnimator = egg.GetComponentInChildren<Animator>();
        Canvas targetCanvas = egg.GetComponentInChildren<Canvas>();

        request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/PetEggEffect");
        yield return request;
        GameObject eggEffect = Instantiate(request.asset as GameObject) as GameObject;
        eggEffect.transform.SetParent(petIsland.transform, false);
        request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/PetEggHatchEffect");
        yield return request;
        GameObject hatchEffect = Instantiate(request.asset as GameObject) as GameObject;
        hatchEffect.transform.SetParent(petIsland.transform, false);
        hatchEffect.SetActive(false);
        request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/PetEffect");
        yield return request;
        GameObject petEffect = Instantiate(request.asset as GameObject) as GameObject;
        petEffect.transform.SetParent(petIsland.transform, false);
        petEffect.SetActive(false);
        petIsland.pet.transform.localPosition -= Vector3.up * 1000f;
        while (cameraStatus != CameraStatus.Pet) {
            yield return 0;
        }
        // The camera animator is turned off so the tween alone controls the transform. The target
        // is the vector (0, -1, 0.6) in pet-island local space converted to world space, with the
        // pitch zeroed. The starting pose is kept so the camera can tween back after the hatch.
        Global.camera.animatorEnabled = false;
        Vector3 cameraEulerAngles = Global.camera.transform.eulerAngles;
        Vector3 cameraPosition = Global.camera.transform.position;
        Vector3 cameraDestPosition = cameraPosition + (petIsland.transform.TransformVector(0, -1, 0.6f));
        Tweener cameraTweener = HOTween.To(Global.camera.transform, 1, new TweenParms().Prop("position", cameraDestPosition).Prop("eulerAngles", new Vector3(0, cameraEulerAngles.y, cameraEulerAngles.z)).Ease(EaseType.EaseInOutSine));
        yield return new WaitForSeconds(0.8f);
        yield return StartCoroutine(petIsland.Show(true));
        while (!cameraTweener.isComplete) {
            yield return 0;
        }
        yield return new WaitForSeconds(2f);
        // The mask hole follows the egg's canvas, scaled up 1.5 times.
        mask.target = new GuideMaskTarget(targetCanvas.transform as RectTransform, Vector2.one * 1.5f);
        mask.Show();
        yield return new WaitForSeconds(0.5f);
        pet.egg.SetActive(true);
        yield return new WaitForSeconds(2);
        UIPetBubble.active = false;
        // Retry loop: the hatch button is shown again after every failed request. The loop exits
        // only when Pet.AddPet accepts the response from "petSmash/active/", which sends the uid
        // and type 1. It then marks the pet guide as done at once.
        while (true) {
            FadeIn(pet.hatchButton);
            click.transform.SetParent(pet.layer.adaptive);
            click.Show(new GuideClickTarget(pet.hatchButton.transform, 1f), 2f);
            while (pet.hatchButton.activeSelf) {
                yield return 0;
            }
            click.Hide();
            EventCenter.Invoke("LoadingActive", true);
            WWWForm form = new WWWForm();
            form.AddField("uid", Global.userData.uid);
            form.AddField("type", 1);
            var operation = HTTP.Submit("petSmash/active/", form);
            yield return StartCoroutine(operation);
            EventCenter.Invoke("LoadingActive", false);
            if (Pet.AddPet(operation.GetJsonData())) {
                isPetGuided = true;
                break;
            } else {
                NetUtils.BadNetwork();
            }
        }
        mask.Hide();
        FadeOut(pet.egg);
        yield return new WaitForSeconds(1);
        eggAnimator.SetTrigger("Hatch");
        yield return new WaitForSeconds(0.8f);
        Destroy(egg, 0.3f);
        Destroy(eggEffect, 0.1f);
        hatchEffect.AddComponent<AutoDestoryParticle>();
        hatchEffect.SetActive(true);
        petEffect.SetActive(true);
        // The pet starts at a tenth of its scale and tweens back to it. A scale of 1 becomes 0.1,
        // then the target 0.1 × 10 gives 1 again over 0.6 s. The camera returns after a 3 s delay,
        // and the wait covers both tweens.
        petIsland.pet.transform.localScale *= 0.1f;
        petIsland.pet.transform.localPosition += Vector3.up * 1000f;
        petIsland.pet.SetActive(true);
        AudioPlayer.Play("PetHatch.mp3");
        Tweener petTweener = HOTween.To(petIsland.pet.transform, 0.6f, new TweenParms().Prop("localScale", petIsland.pet.transform.localScale * 10).Ease(EaseType.EaseInSine));
        cameraTweener = HOTween.To(Global.camera.transform, 1, new TweenParms().Prop("position", cameraPosition).Prop("eulerAngles", cameraEulerAngles).Ease(EaseType.EaseInOutSine).Delay(3f));
        while (!petTweener.isComplete || !cameraTweener.isComplete) {
            yield return 0;
        }
        Global.camera.animatorEnabled = true;
        yield return new WaitForSeconds(0.5f);
        pet.petMaskTarget.SetActive(true);
        EventCenter.Invoke("PetHeadVisible", Utils.Hash("visible", true, "delay", 1f));
        FadeIn(pet.description);
        mask.target = new GuideMaskTarget(pet.petMaskTarget.transform as RectTransform, Vector2.one * 1.2f);
        mask.Show();
        click.Show(new GuideClickTarget(pet.confirmButton.transform, 1f), 2f);
        yield return new WaitForSeconds(1f);
        while (pet.confirmButton.activeSelf) {
            yield return 0;
        }
        // The pet effect's emitter is turned off and its particle systems stop looping, so they
        // can finish before the object is destroyed 30 s later.
        EllipsoidParticleEmitter emitter = petEffect.GetComponentInChildren<EllipsoidParticleEmitter>();
        if (emitter != null) {
            emitter.gameObject.SetActive(false);
        }
        ParticleSystem[] particles = petEffect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles) {
            particle.loop = false;
        }
        Destroy(petEffect, 30);
        pet.petMaskTarget.SetActive(false);
        FadeOut(pet.description);
        mask.Hide();
        click.Hide();
        EventCenter.Invoke("MaskActive", true);
        UIPetBubble.active = true;
        
        yield return new WaitForSeconds(1f);
        // The pet panel opens without its back button until the end of the guide. The energy
        // prompt uses a sliced mask for 5 s, and sliced is switched off again before the click
        // steps.
        UIPet.backVisible = false;
        StartCoroutine(UIPet.Show());
        yield return new WaitForSeconds(1f);
        pet.energy.SetActive(true);
        
        mask.sliced = true;
        mask.target = maskTargets["PetEnergy"];
        mask.Show();
        yield return new WaitForSeconds(1f);
        EventCenter.Invoke("PetEnergyFade", null);
        yield return new WaitForSeconds(5);
        FadeOut(pet.energy);
        mask.Hide();
        yield return new WaitForSeconds(1);
        mask.sliced = false;

        // PetGuideClick repeats each click until the result succeeds or times out, so feeding
        // starts only after the interaction has finished.
        yield return StartCoroutine(PetGuideClick(pet.interact, maskTargets["PetInteract"], clickTargets["PetInteract"], true));
        yield return new WaitForSeconds(3);
        yield return StartCoroutine(PetGuideClick(pet.feed, maskTargets["PetFeed"], clickTargets["PetFeed"], true));

        EventCenter.Invoke("MaskActive", false);

        isPetGuided = true;
        UIPet.backVisible = true;
        wheelButtonEnabled = true;
        petGuiding = false;

        // The click hint moves back from the pet layer, where it was parented for the hatch, to
        // this canvas before the PetGuide object is destroyed.
        click.transform.SetParent(canvas.transform);
        Destroy(pet.gameObject);
        Resources.UnloadUnusedAssets();

        // Keeps offering the swipe hint until the camera leaves the pet view. Then the guide
        // object may remove itself.
        while (cameraStatus != CameraStatus.Pet2Island) {
            if (!Global.isPopup && clickAndSwipeEnabled && swipe.hidden) {
                swipe.Show(false, 3);
            }
            yield return 0;
        }
        TryDestroy();
    }

    /// <summary>
    /// petWaitingClick is cleared by PetClicked, and petWaitingResult and petClickSuccess are set
    /// by PetResult. After 20 s without a result the click counts as a success and an error is
    /// logged, so the guide cannot hang. A failed result runs the whole prompt again. With
    /// needWaitResult false, a single click is enough.
    /// </summary>
    IEnumerator PetGuideClick(GameObject text, GuideMaskTarget maskTarget, GuideClickTarget clickTarget, bool needWaitResult) {
        while (true) {
            text.SetActive(true);
            mask.target = maskTarget;
            mask.Show();
            petWaitingClick = true;
            petWaitingResult = true;
            petClickSuccess = false;
            EventCenter.Invoke("MaskActive", false);
            click.Show(clickTarget, 1f);
            while (petWaitingClick) {
                yield return 0;
            }
            EventCenter.Invoke("MaskActive", true);
            click.Hide();
            mask.Hide();
            FadeOut(text);
            yield return new WaitForSeconds(0.5f);
            if (needWaitResult) {
                var startTime = Time.time;
                while (petWaitingResult) {
                    if(Time.time - startTime > 20f) {
                        petWaitingResult = false;
                        petClickSuccess = true;
                        Debug.LogError("Wait pet result timeout:" + text.gameObject.name);
                    }
                    yield return 0;
                }
                yield return new WaitForSeconds(0.5f);
                if (petClickSuccess)                
                    break;
            } else
                break;
        }
    }
    /// <summary>
    /// Every camera change hides the swipe hint. The attack-friends hint starts when a finished,
    /// non-guest player with friends enabled moves toward an attack and has not completed it yet.
    /// The build hint starts on arriving at the island while needGuideToBuild holds.
    /// </summary>
    void OnCameraStatus(object args) {
        swipe.Hide();
        if (guide == 0 && cameraStatus == CameraStatus.ToAttack && !isGuidedAttackFriends && !Global.isGuest &&
            Config.friendEnabled) {
            StartCoroutine(GuideAttackFriends());
        }
        if (cameraStatus == CameraStatus.Island && needGuideToBuild) {
            StartCoroutine(GuideToBuild());
        }
    }

    void OnAttackStatus(object args) {
        attackStatus = (AttackStatus)args;
    }

    void OnStealStatus(object args) {
        stealStatus = (StealStatus)args;
    }

    void OnNewIsland(object args) {
        TryDestroy();
    }

    /// <summary>
    /// The guide object is removed only once the pet guide is done and not running, the main guide
    /// is finished, and the player is past island 1. It is called on a new island and at the end of
    /// the pet guide.
    /// </summary>
    void TryDestroy() {
        if (isPetGuided && !petGuiding && guide == 0 && islandId > 1) {
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// The build-swipe hint for running out of energy is offered only in Play when something can be
    /// built.
    /// </summary>
    void OnNoEnergy(object args) {
        if (UIIslandUpgrade.canBuildNum > 0 && cameraStatus == CameraStatus.Play) {
            swipe.Show(true, 2);
        }
    }

    /// <summary>
    /// The first call records the canvas's own distance. For example, an original 2 becomes 3.8
    /// while far and goes back to 2 afterward.
    /// </summary>
    void SetWorldCanvasDistance(bool far) {
        Canvas worldCanvas = Global.canvas.world.GetComponent<Canvas>();
        if (worldCanvasNearPlane < 0) {
            worldCanvasNearPlane = worldCanvas.planeDistance;
        }
        worldCanvas.planeDistance = far ? worldCanvasFarPlane : worldCanvasNearPlane;
    }

    /// <summary>
    /// First it points at the revenge tab until a tab is selected. Then it waits for the tab switch
    /// to settle and for "RevengeButton" to be registered (TryGetValue avoids a throw), and points
    /// there until a tab change starts. Finally it loops forever, pointing at AttackSelect whenever
    /// the player is back on the selection view.
    /// </summary>
    IEnumerator GuideRevenge() {
        texts.Show(texts.revenge, true, 0);
        click.Show(clickTargets["RevengeTab"], 0);
        while (attackTabIndex < 0) {
            yield return 0;
        }
        texts.Hide(true, 0);
        click.Hide();
        GuideClickTarget clickTarget;
        while (attackTabIndex < 0 || attackTabChanging || (!clickTargets.TryGetValue("RevengeButton", out clickTarget))) {
            yield return 0;
        }
        click.Show(clickTarget, 0);
        while (!attackTabChanging) {
            yield return 0;
        }
        click.Hide();
        while (true) {
            if (attackTabIndex < 0 && !attackTabChanging && attackSelectActive) {
                if (click.hidden) {
                    click.Show(clickTargets["AttackSelect"], 0);
                }
            } else {
                click.Hide();
            }
            yield return 0;
        }
    }

    /// <summary>
    /// The flag is saved as done only if tab 1 was actually chosen. If the attack leaves Ready
    /// first, false is stored, so the hint comes back on the next attack.
    /// </summary>
    IEnumerator GuideAttackFriends() {
        while (attackStatus != AttackStatus.Ready) {
            yield return 0;
        }
        click.Show(clickTargets["AttackFriendsTab"], 0);
        while (attackTabIndex != 1 && attackStatus == AttackStatus.Ready) {
            yield return 0;
        }
        click.Hide();
        isGuidedAttackFriends = attackTabIndex == 1;
    }

    /// <summary>
    /// The flag is set as soon as the text shows, so this hint appears at most once per user. The
    /// text stays until the player leaves the island or a popup or menu opens.
    /// </summary>
    IEnumerator GuideToBuild() {
        texts.Show(texts.moneyEnough, true, 0);
        isGuidedToBuild = true;
        while (cameraStatus == CameraStatus.Island && !Global.isPopup && !UIMenu.isShow) {
            yield return 0;
        }
        texts.Hide(true, 0);
    }

    /// <summary>
    /// The arguments are cast without checks, so each event must pass the expected bool or int as
    /// args[0]. buildActive turns true when a show starts and false when a hide completes, and
    /// buildTweening covers each tween. A wheel animation pause also locks the wheel button and
    /// pushes the world canvas far.
    /// </summary>
    void InvokeEventInternal(GuideEvent type, params object[] args) {
        switch (type) {
            case GuideEvent.WheelRotateFinished:
                if (guide == GuideStep.Build) {
                    EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));
                }
                wheelRotateFinished = (bool)args[0];
                break;
            case GuideEvent.WheelAnimationPause:
                wheelAnimationPause = (bool)args[0];
                wheelButtonEnabled = !wheelAnimationPause;
                SetWorldCanvasDistance(wheelAnimationPause);
                break;
            case GuideEvent.BuildActive:
                bool show = (bool)args[0];
                if (show) {
                    buildActive = true;
                }
                buildTweening = true;
                break;
            case GuideEvent.BuildActiveComplete:
                show = (bool)args[0];
                if (!show) {
                    buildActive = false;
                }
                buildTweening = false;
                break;
            case GuideEvent.AttackTabChanged:
                attackTabIndex = (int)args[0];
                break;
            case GuideEvent.AttackTabChanging:
                attackTabChanging = (bool)args[0];
                break;
            case GuideEvent.AttackSelectShow:
                attackSelectActive = true;
                break;
            case GuideEvent.AttackSelectHide:
                attackSelectActive = false;
                break;
            case GuideEvent.PetClicked:
                petWaitingClick = false;
                break;
            case GuideEvent.PetResult:
                petWaitingResult = false;
                petClickSuccess = (bool)args[0];
                break;
        }
    }

    /// <summary>
    /// Kills any running tween on the group first, so a pending FadeOut cannot deactivate the
    /// object after it is shown again. A CanvasGroup is added if the object has none.
    /// </summary>
    void FadeIn(GameObject go, float delay = 0) {
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg == null) {
            cg = go.AddComponent<CanvasGroup>();
        }
        HOTween.Kill(cg);
        go.SetActive(true);
        cg.alpha = 0;
        HOTween.To(cg, fadeDuration, new TweenParms().Prop("alpha", 1).Delay(delay));
    }

    /// <summary>
    /// The object is deactivated only when the tween completes, through FadeOutComplete, which
    /// receives the object as the tween parameter.
    /// </summary>
    void FadeOut(GameObject go, float delay = 0) {
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg == null) {
            cg = go.AddComponent<CanvasGroup>();
        }
        HOTween.Kill(cg);
        HOTween.To(cg, fadeDuration, new TweenParms().Prop("alpha", 0).Delay(delay).OnComplete(FadeOutComplete, go));
    }

    /// <summary>
    /// The null check covers objects destroyed before the fade finished.
    /// </summary>
    void FadeOutComplete(TweenEvent tEvent) {
        GameObject go = (tEvent.parms as object[])[0] as GameObject;
        if (go != null) {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// The main mask's top layer is switched between the top mask, which keeps elements such as
    /// Money visible, and the normal top transform. Exactly one of the two is active.
    /// </summary>
    void SetTopMaskActive(bool value) {
        mask.top = value ? topMask.transform as RectTransform : maskNormalTop;
        topMask.gameObject.SetActive(value);
        maskNormalTop.gameObject.SetActive(!value);
    }
    /// <summary>
    /// Events sent while no instance exists are dropped, so this state is not kept for a later
    /// instance.
    /// </summary>
    public static void InvokeEvent(GuideEvent type, params object[] args) {
        if (mInstance == null) {
            return;
        }
        mInstance.InvokeEventInternal(type, args);
    }

    /// <summary>
    /// Registering an existing key replaces the earlier target.
    /// </summary>
    public static void SetMaskTarget(string key, RectTransform rectTransform, Vector2 scale) {
        maskTargets[key] = new GuideMaskTarget(rectTransform, scale);
    }

    public static void SetMaskTarget(string key, RectTransform rectTransform, Vector2 scale, Vector3 localOffset) {
        maskTargets[key] = new GuideMaskTarget(rectTransform, scale, localOffset);
    }

    public static void SetClickTarget(string key, Transform transform, float scale = 1, Vector3 localOffset = default(Vector3)) {
        clickTargets[key] = new GuideClickTarget(transform, scale, localOffset);
    }

    /// <summary>
    /// During the guide, a right swipe on the island is allowed from step 3 and a left swipe in
    /// Play from step 2, and every other swipe is refused. For example, at guide 2 a left swipe in
    /// Play passes but a right swipe on the island does not. After the guide, the pet guide allows
    /// only left swipes, and otherwise a left swipe on the island is blocked until the pet is
    /// guided.
    /// </summary>
    public static bool SwipeValidTest(LeanFinger finger) {
        bool result = false;
        if (guide > 0) {
            if (cameraStatus == CameraStatus.Island && finger.Direction == SwipeDirection.Right) {
                result = guide > 2;
            } else if (cameraStatus == CameraStatus.Play && finger.Direction == SwipeDirection.Left) {
                result = guide >= 2;
            }
        } else {
            if (petGuiding) {
                result = finger.Direction == SwipeDirection.Left;
            } else {
                result = isPetGuided || cameraStatus != CameraStatus.Island || finger.Direction != SwipeDirection.Left;
            }
        }
        return result;
    }

    static int guide {
        get {
            return Global.userData.guide;
        }
    }

    static int islandId {
        get {
            return Global.islandData.islandId;
        }
    }

    static bool wheelBusy {
        get {
            return WheelButton.IsWheeling();
        }
    }

    static CameraStatus cameraStatus {
        get {
            return Global.camera.status;
        }
    }

    static bool isGuidedToBuild {
        get {
            if (mIsGuidedToBuild == -1 && Global.userData.uid != 0) {
                string key = "Guide.ToBuild" + Global.userData.uid;
                mIsGuidedToBuild = PlayerPrefs.GetInt(key, 0);
            }
            return mIsGuidedToBuild == 1;
        }
        set {
            if (Global.userData.uid == 0) {
                return;
            }
            mIsGuidedToBuild = value ? 1 : 0;
            string key = "Guide.ToBuild" + Global.userData.uid;
            PlayerPrefs.SetInt(key, mIsGuidedToBuild);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// It is true only after step 4, when the hint has not been shown, something can be built, and
    /// no menu or popup is open. For example, guide 5 with canBuildNum 1 and no popup gives true.
    /// </summary>
    static bool needGuideToBuild {
        get {
            return !isGuidedToBuild && guide > 4 && UIIslandUpgrade.canBuildNum > 0 && !UIMenu.isShow && !Global.isPopup;
        }
    }

    static bool isGuidedAttackFriends {
        get {
            if (mIsGuidedAttackFriends == -1 && Global.userData.uid != 0) {
                string key = "Guide.AttackFriend." + Global.userData.uid;
                mIsGuidedAttackFriends = PlayerPrefs.GetInt(key, 0);
            }
            return mIsGuidedAttackFriends == 1;
        }
        set {
            if (Global.userData.uid == 0) {
                return;
            }
            mIsGuidedAttackFriends = value ? 1 : 0;
            string key = "Guide.AttackFriend." + Global.userData.uid;
            PlayerPrefs.SetInt(key, mIsGuidedAttackFriends);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The guide instance is needed while the guide is unfinished or while the player is on island
    /// 1.
    /// </summary>
    static bool needGuide {
        get {
            return guide != 0 || islandId == 1;
        }
    }
}
