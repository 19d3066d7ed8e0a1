/*
 * Drives the settings popup: audio sliders and mute toggles, account link buttons, and entries
 * that open the help, feedback, bonus exchange and about panels. Initialize must run first to
 * create the single instance, and the static Show and Hide then act on it. The mVisible flag keeps
 * repeated calls from replaying the popup animation. Start wires the buttons and lays them out per
 * platform, then waits for the game to reach Playing before reading user data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SettingsPanel : MonoBehaviour
{
	static SettingsPanel mInstance = null;

	public Popup popup;
	public Button closeButton;
	public ImgUtils head;
	public Button disconnetButton, connectFBButton;
	public Slider musicSlider;
	public Slider soundSlider;
	public Button musicOffButton;
	public Button soundOffButton;
	public GameObject musicOff;
	public GameObject soundOff;
	public Button thumbUpButton;
	public Button helpButton;
	public Button feedbackButton;
	public Button bonusExchangeButton;
	public Button bigAboutButton;
	public Button aboutButton;
	public Button fansPageButton;
	public RectTransform buttons;
	public Text nick;
	public Text userId;
	public FadeImage mask;
	public UIGroupAppear uiGroup;

	private AboutPanel mAboutPanel;
	private HelpPanel mHelpPanel;
	private FeedbackPanel mFeedbackPanel;
	private BonusExchangePanel mBonusExchangePanel;

	public static bool hasFeedback;
	public static bool hasOpened;
	private bool mVisible = false;
	
	private void Awake()
	{
		// The popup calls HideInternal when it closes itself, and that skips the CloseWindow event
		// that static Hide raises.
		popup.autoHide = this.HideInternal;
		mask.gameObject.SetActive(false);
	}

	private IEnumerator Start()
	{
		musicSlider.value = Settings.music;
		soundSlider.value = Settings.sound;
		musicOff.SetActive(Settings.musicOff);
		soundOff.SetActive(Settings.soundOff);
		closeButton.onClick.AddListener(Hide);
		musicOffButton.onClick.AddListener(this.OnMusicOff);
		soundOffButton.onClick.AddListener(this.OnSoundOff);
		disconnetButton.onClick.AddListener(OnDisconnet);
		connectFBButton.onClick.AddListener(OnConnectFB);
		thumbUpButton.onClick.AddListener(OnThumbUp);
		helpButton.onClick.AddListener(OnHelp);
		feedbackButton.onClick.AddListener(OnFeedback);
		bonusExchangeButton.onClick.AddListener(OnBonusExchange);
		bigAboutButton.onClick.AddListener(OnAbout);
		aboutButton.onClick.AddListener(OnAbout);
		fansPageButton.onClick.AddListener(OnFansPage);
		if (Global.platform == Platform.Tencent)
		{
			thumbUpButton.gameObject.SetActive(false);
			bigAboutButton.gameObject.SetActive(true);
			aboutButton.gameObject.SetActive(false);
			fansPageButton.gameObject.SetActive(false);
			// The layout changes in this branch shift the button block up by 60.
			buttons.anchoredPosition += Vector2.up * 60;
		}
		else
		{
			thumbUpButton.gameObject.SetActive(true);
			bigAboutButton.gameObject.SetActive(false);
			aboutButton.gameObject.SetActive(true);
			fansPageButton.gameObject.SetActive(true);
		}

		// User data is read below, so this waits each frame until the game reports Playing.
		while (Global.gameStatus != GameStatus.Playing)
		{
			yield return 0;
		}
		if (!Global.userData.showGiftCode)
		{
			bonusExchangeButton.gameObject.SetActive(false);
			// Hiding the gift-code button moves the button block down by 50.
			buttons.anchoredPosition -= Vector2.up * 50;
		}

		// Only visible buttons join the appear animation group, in this fixed order. Hidden ones
		// are skipped by their activeSelf checks.
		System.Collections.Generic.List<GameObject> uiGroupItems = new System.Collections.Generic.List<GameObject>();
		uiGroupItems.Add(musicSlider.gameObject);
		uiGroupItems.Add(soundSlider.gameObject);
		if (thumbUpButton.gameObject.activeSelf) uiGroupItems.Add(thumbUpButton.gameObject);
		uiGroupItems.Add(helpButton.gameObject);
		uiGroupItems.Add(feedbackButton.gameObject);
		if (bonusExchangeButton.gameObject.activeSelf) uiGroupItems.Add(bonusExchangeButton.gameObject);
		if (bigAboutButton.gameObject.activeSelf) uiGroupItems.Add(bigAboutButton.gameObject);
		uiGroup.items = uiGroupItems.ToArray();

		nick.text = Global.userData.nick;
		// The localized template holds a {UID} placeholder, which is replaced with the numeric
		// uid.
		userId.text = Language.GetText("Settings.userId").Replace("{UID}", Global.userData.uid.ToString());

		// Guests see the Facebook connect button, and signed-in users see disconnect instead.
		disconnetButton.gameObject.SetActive(!Global.isGuest);
		connectFBButton.gameObject.SetActive(Global.isGuest);
		
		while (!popup.gameObject.activeSelf)
		{
			yield return 0;
		}
	}

	public static IEnumerator Initialize() 
	{
		if (mInstance == null)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/SettingsPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<SettingsPanel>();
		}
	}

	/// <summary>
	/// Logs an error and does nothing if Initialize has not completed.
	/// </summary>
	public static void Show()
	{
		if (mInstance == null)
		{
			Debug.LogError("SettingsPanel is not initialized.");
			return;
		}
		mInstance.ShowInternal();
	}

	public static void Hide()
	{
		if (mInstance != null)
		{
			mInstance.HideInternal();
			BackInfo backInfo = new BackInfo(mInstance.name);
			EventCenter.Invoke("CloseWindow", backInfo);
		}
	}
	
	public void ShowInternal()
	{
		if (mVisible) return;
		mVisible = true;
		StartCoroutine(popup.Show(true));
		Hashtable hash = new Hashtable();
		// With head 0 the headUrl is sent; otherwise a path such as head/3 is built from the id.
		hash["head"] = Global.userData.head == 0 ? Global.userData.headUrl : string.Format("head/{0}", Global.userData.head);
		head.BroadcastMessage("updateData", hash, SendMessageOptions.DontRequireReceiver);
		// hasOpened is set before UpdateNoticeNum is raised, so handlers see the new value.
		hasOpened = true;
		EventCenter.Invoke("UpdateNoticeNum", null);
		BackInfo backInfo = new BackInfo(this.name);
		backInfo.close = Hide;
		EventCenter.Invoke("WindowChange", backInfo);
	}
	
	public void HideInternal()
	{
		if (!mVisible) return;
		mVisible = false;
		StartCoroutine(popup.Hide(true));
	}

	public void OnMusicChange()
	{
		// The off flag is set first because the music setter ignores 0. Dragging to 0 therefore
		// mutes while the stored level stays, for example 0.6.
		Settings.musicOff = (musicSlider.value == 0);
		Settings.music = musicSlider.value;
		musicOff.SetActive(Settings.musicOff);
	}

	public void OnSoundChange()
	{
		Settings.soundOff = (soundSlider.value == 0);
		Settings.sound = soundSlider.value;
		soundOff.SetActive(Settings.soundOff);
	}

	private void OnMusicOff()
	{
		Settings.musicOff = !Settings.musicOff;
		musicOff.SetActive(Settings.musicOff);
		// Unmuting from a level under 0.1 restores the default 0.4 so sound is audible. The slider
		// then shows the effective level, which is 0 while muted.
		if (!Settings.musicOff && Settings.music < 0.1f)
		{
			Settings.music = Settings.defaultMusic;
		}
		musicSlider.value = Settings.music;
	}

	private void OnSoundOff()
	{
		Settings.soundOff = !Settings.soundOff;
		soundOff.SetActive(Settings.soundOff);
		if (!Settings.soundOff && Settings.sound < 0.1f)
		{
			Settings.sound = Settings.defaultSound;
		}
		soundSlider.value = Settings.sound;
	}
	
	private void OnThumbUp()
	{
		Utils.ToAppStore();
	}

	private void OnHelp()
	{
		// This popup is hidden while help is open, and HelpPanel's close handler calls Show to
		// bring it back.
		HideInternal();
		StartCoroutine(HelpPanel.Show());
	}

	private void OnFeedback()
	{
		// Ixnelix builds use the platform's own feedback screen instead of this panel.
		if (Global.platform == Platform.Ixnelix)
		{
			IxneLixDelegate.ShowFeedback();
		}
		else
		{
			HideInternal();
			// Clearing hasFeedback before UpdateNoticeNum lets its handlers see the cleared flag.
			hasFeedback = false;
			EventCenter.Invoke("UpdateNoticeNum", null);
			StartCoroutine(FeedbackPanel.Show());
		}
	}

	private void OnDisconnet()
	{
		// FacebookDelegate.Logout runs only for Facebook logins, before Logout is raised for every
		// login type.
		if (Global.loginType == LoginType.Facebook)
		{
			FacebookDelegate.Logout();
		}
		EventCenter.Invoke("Logout", null);
	}

	private void OnConnectFB()
	{
		EventCenter.Invoke("BindAccount", 1);
	}

	private void OnBonusExchange()
	{
		HideInternal();
		StartCoroutine(BonusExchangePanel.Show());
	}

	private void OnAbout()
	{
		StartCoroutine(AboutPanel.Show());
	}

	private void OnFansPage()
	{
		Utils.ToFansPage();
	}

	/// <summary>
	/// Fades the mask in for true and out for false, and does nothing before Initialize.
	/// </summary>
	public static void FadeMask(bool value)
	{
		if (mInstance == null) return;
		if(value)
		{
			mInstance.mask.FadeIn();
		}
		else
		{
			mInstance.mask.FadeOut();
		}
	}
}
