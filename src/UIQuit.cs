/*
 * A quit dialog loaded from a Resources prefab, with quit, logout and close controls. The static
 * uiQuit points at the live instance, and isCalling blocks a second load until OnDestroy clears
 * it. Show loads the panel and scales it in; closing scales it to 0.8 and then destroys it.
 * ShowForce makes the dialog impossible to dismiss. It stops any closing tween, removes the logout
 * and close buttons and the backdrop's listeners, clears the window list, and scales the panel in.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI quit
/// </summary>
public class UIQuit : MonoBehaviour
{
    [SerializeField]
    private Button logout;
    [SerializeField]
    private Button quit;
    [SerializeField]
    private Button fork;

    private static UIQuit uiQuit;
    private static bool isCalling;
    private Tweener tweener;
    private RectTransform rect;

    public static bool isForce = false;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        uiQuit = this;
        // The first child is the panel that the tweens scale.
        rect = transform.GetChild(0).transform as RectTransform;
        quit.onClick.AddListener(OnQuitClick);
        logout.onClick.AddListener(OnLogoutClick);
        // The first Button found in the hierarchy acts as the close backdrop; SetForceState later
        // strips this same button's listeners.
        GetComponentInChildren<Button>().onClick.AddListener(OnClickBlock);
        fork.onClick.AddListener(OnClickBlock);
    }

    /// <summary>
    /// On quit click
    /// </summary>
    private void OnQuitClick()
    {
        Application.Quit();
    }

    /// <summary>
    /// On logout click
    /// </summary>
    private void OnLogoutClick()
    {
        // Logout
        EventCenter.Invoke("Logout", null);

        // The Logout event goes out before the panel closes, so the delegates clear their state
        // first.
        OnClickBlock();
    }

    /// <summary>
    /// On click close
    /// </summary>
    private void OnClickBlock()
    {
        TweenPanel(false);
    }

    /// <summary>
    /// Show
    /// </summary>
    public static void ShowForce()
    {
        isForce = true;

        // Static code has no MonoBehaviour, so CoroutineProxy runs the coroutine.
        CoroutineProxy.Start(Confirm());
    }

    private static IEnumerator Confirm()
    {
        //正在调用
        if (isCalling)
        {
            // A normal show may still be loading the panel, or playing its closing tween, which
            // would destroy it: wait for the panel and stop that tween, then show it as forced.
            while (uiQuit == null)
            {
                yield return 0;
            }
            // Killing a running close tween stops its OnComplete from destroying the panel that is
            // about to be shown.
            if (uiQuit.tweener != null)
            {
                HOTween.Kill(uiQuit.tweener);
            }
        }
        else
        {
            // Init instantiates the prefab, and its Awake sets uiQuit.
            isCalling = true;

            //初始化
            yield return CoroutineProxy.Start(Init());

            yield return 0;
        }

        uiQuit.SetForceState();

        //蒙板
        if (Global.gameStatus == GameStatus.Playing)
        {
            EventCenter.Invoke("MaskActive", true);
        }

        //弹出面板
        uiQuit.tweener = HOTween.To(uiQuit.rect, 0.3f, new TweenParms().Prop("localScale", Vector3.one));
    }

    /// <summary>
    /// 设置为强制阶段
    /// </summary>
    private void SetForceState()
    {
        // An unnamed BackInfo with isCleanList set closes the listed windows and clears the list.
        BackInfo backInfo = new BackInfo(null);
        backInfo.isCleanList = true;
        EventCenter.Invoke("CloseWindow", backInfo);
        if (logout != null)
        {
            Destroy(logout.gameObject);
        }
        if (fork != null)
        {
            Destroy(fork.gameObject);
        }
        // With no listeners left, the backdrop no longer closes the dialog.
        GetComponentInChildren<Button>().onClick.RemoveAllListeners();
    }


    /// <summary>
    /// Show
    /// </summary>
    public static void Show()
    {
        // Calls made while the panel is loading or open are ignored until it is destroyed.
        if (isCalling)
        {
            return;
        }
        isCalling = true;
        
        CoroutineProxy.Start(ShowPanel());
    }

    private static IEnumerator ShowPanel()
    {
        yield return CoroutineProxy.Start(Init());

        yield return 0;

        uiQuit.TweenPanel(true);
    }

    private static IEnumerator Init()
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Quit");
        yield return request;

        // The instance registers itself in Awake, so the returned object is not kept.
        Instantiate(request.asset as GameObject);
    }

    /// <summary>
    /// Tween panel
    /// </summary>
    /// <param name="isShow">Is show</param>
    private void TweenPanel(bool isShow)
    {
        var info = new BackInfo(name);
        info.close = OnClickBlock;
        info.isCleanList = !isShow;
        // Showing raises WindowChange. Hiding raises CloseWindow with a clean list. The close
        // callback lets the back handling close this panel.
        EventCenter.Invoke(isShow ? "WindowChange" : "CloseWindow", info);
        if (tweener != null)
        {
            HOTween.Kill(tweener);
        }

        //蒙板
        if (Global.gameStatus == GameStatus.Playing)
        {
            EventCenter.Invoke("MaskActive", isShow);
        }

        //发声
        if (isShow)
        {
            AudioPlayer.Play("PanelShow.mp3");
        }
        else
        {
            AudioPlayer.Play("PanelHide.mp3");
        }

        //弹出
        tweener = HOTween.To(rect, 0.3f, new TweenParms().Prop("localScale", Vector3.one * (isShow ? 1 : 0.8f)).OnComplete(() =>
        {
            if (!isShow)
            {
                // Destroying the panel triggers OnDestroy, which lets the next Show run.
                Destroy(gameObject);
            }
        }));
    }

    private void OnDestroy()
    {
        isCalling = false;
    }
}
