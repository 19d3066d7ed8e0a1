/*
 * Checks the server for a newer app version and shows a fading update dialog when one applies.
 * CheckUpdate, a static coroutine, fetches the version data, loads the Update prefab once into a
 * static instance kept across scenes, calls Show, and then waits until the panel is hidden. Show
 * fades in and registers Hide as the window's close action through "WindowChange"; Hide fades out
 * and deactivates the object when the tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Holoville.HOTween;

public class UpdatePanel : MonoBehaviour
{
    /// <summary>
    /// Single panel reused by every CheckUpdate call and kept across scene loads.
    /// </summary>
    static UpdatePanel instance;

    public Transform panel;
    public Button laterButton;
    public Button updateButton;
    public CanvasGroup canvasGroup;
    public Text content;
    public Text newVersion;
    public Text oldVersion;
    public Image versionArrows;

    void Awake()
    {
        // Starts transparent so the first Show fades in from zero.
        canvasGroup.alpha = 0;
    }

    void Start()
    {
        laterButton.onClick.AddListener(OnLater);
        updateButton.onClick.AddListener(OnUpdate);
        oldVersion.text = Utils.AddVersionFlag(Global.userData.version);

    }

    /// <summary>
    /// showLoading turns the loading indicator on and then off again on every path; showToptip
    /// reports the result when no panel is shown.
    /// </summary>
    public static IEnumerator CheckUpdate(bool showLoading, bool showToptip)
    {
        HTTPOperation operation = HTTP.Submit("appUpdate/check/");
        if (showLoading)
        {
            EventCenter.Invoke("LoadingActive", true);
        }
        yield return CoroutineProxy.StartWithoutStop(operation);
        JsonData json = operation.GetJsonData();
        if (JsonUtils.GetInt(json, "ret") == 0)
        {
            string versionText = JsonUtils.GetString(json, "version");
            int versionCode = Utils.GetVersionCode(versionText);

            string minVersionText = JsonUtils.GetString(json, "minVersion");
            int minVersionCode = Utils.GetVersionCode(minVersionText);

            // newVersion defaults to version and is raised to it if lower, so it is never below
            // version.
            string newVersionText = JsonUtils.GetString(json, "newVersion", versionText);
            int newVersionCode = Utils.GetVersionCode(newVersionText);
            if (newVersionCode < versionCode)
            {
                newVersionText = versionText;
                newVersionCode = versionCode;
            }

            // Only when both flags are set is the user compared against newVersion; otherwise
            // version is the threshold. With codes version 120, newVersion 130 and user 125, only
            // this case shows the panel.
            if (showLoading && showToptip)
            {
                versionText = newVersionText;
                versionCode = newVersionCode;
            }

            if (versionCode > Global.userData.versionCode)
            {
                if (instance == null)
                {
                    Debug.Log("执行了加载面板");
                    var request = Resources.LoadAsync<GameObject>("Prefabs/UI/Update");
                    yield return request;
                    yield return 0;
                    var prefab = request.asset as GameObject;
                    var go = Instantiate(prefab) as GameObject;
                    DontDestroyOnLoad(go);
                    instance = go.GetComponent<UpdatePanel>();
                }

                // Forced when the user's code is below minVersion, which hides the later button.
                instance.Show(Global.userData.versionCode < minVersionCode);

                if (showLoading)
                {
                    EventCenter.Invoke("LoadingActive", false);
                }
                instance.newVersion.text = Utils.AddVersionFlag(newVersionText);

                // Keeps the caller suspended until the panel deactivates, which happens when the
                // Hide fade completes.
                do
                {
                    yield return 0;
                } while (instance.gameObject.activeSelf);
            }
            else
            {
                if (showToptip)
                {
                    TopTip.Show(Language.GetText("Update.latestVerison"));
                }

                if (showLoading)
                {
                    EventCenter.Invoke("LoadingActive", false);
                }
            }
        }
        else
        {
            if (showToptip)
            {
                NetUtils.BadNetwork();
            }

            if (showLoading)
            {
                EventCenter.Invoke("LoadingActive", false);
            }
        }
    }

    public void Show(bool forceUpdate)
    {
        gameObject.SetActive(true);
        laterButton.gameObject.SetActive(!forceUpdate);
        content.text = Language.GetText(forceUpdate ? "Update.forceContent" : "Update.content");
        // Stops any running fade on the group before starting the new one.
        HOTween.Kill(canvasGroup);
        HOTween.To(canvasGroup, 0.3f,
            new TweenParms()
            .Prop("alpha", 1)
            );

        BackInfo info = new BackInfo(name);
        info.close = Hide;
        EventCenter.Invoke("WindowChange", info);
    }

    void Hide()
    {
        HOTween.Kill(canvasGroup);
        HOTween.To(canvasGroup, 0.3f,
            new TweenParms()
            .Prop("alpha", 0)
            .OnComplete(OnHideComplete)
            );
        BackInfo info = new BackInfo(name);
        EventCenter.Invoke("CloseWindow", info);
    }

    private void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

    private void OnLater()
    {
        Hide();
    }

    /// <summary>
    /// Opens the store without hiding the panel, so a forced update stays on screen.
    /// </summary>
    private void OnUpdate()
    {
        Utils.ToAppStore();
    }
}
