/*
 * Pops up a confirmation panel that shows a nickname and level, runs the caller's OnConfirm or
 * OnCancel callback on a click, then destroys itself. Show fills the texts, tweens the scale up
 * from the 0.8 set in Awake, and posts a WindowChange event whose close action re-enables the
 * login buttons before hiding. Hide posts CloseWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using UnityEngine.Events;

public class AnotherSavePanel : MonoBehaviour
{
    public Text nickText;
    public Text levelText;
    public Button confirmButton;
    public Button cancelButton;
    public UnityAction OnCancel;    
    public UnityAction OnConfirm;
    public CanvasGroup canvasGroup;

    void Awake()
    {
        transform.localScale = Vector3.one * 0.8f;
    }

    void OnEnable()
    {
        // These listeners pair with the removals in OnDisable, so the Destroy in Hide also
        // detaches them.
        confirmButton.onClick.AddListener(OnConfirmClick);
        cancelButton.onClick.AddListener(OnCancelClick);
    }

    void OnDisable()
    {
        confirmButton.onClick.RemoveListener(OnConfirmClick);
        cancelButton.onClick.RemoveListener(OnCancelClick);
    }

    private void OnConfirmClick()
    {
        // The callback runs before Hide, while the panel still exists.
        if (OnConfirm != null)
            OnConfirm();
        Hide();
    }

    private void OnCancelClick()
    {
        if (OnCancel != null)
            OnCancel();
        Hide();
    }

    public void Show(string nick,int level)
    {         
        nickText.text = nick;
        levelText.text = level.ToString();

        gameObject.SetActive(true);
        canvasGroup.blocksRaycasts = true;
        // Stops any scale tween still running on this transform before the 0.3 second one starts.
        HOTween.Kill(transform);
        HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one));

        BackInfo backinfo = new BackInfo(name);
        backinfo.close = HideBack;
        EventCenter.Invoke("WindowChange", backinfo);
    }

    public void Hide()
    {
        canvasGroup.blocksRaycasts = false;

        if (gameObject != null)
        {
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }

        BackInfo backinfo = new BackInfo(name);
        EventCenter.Invoke("CloseWindow", backinfo);
    }

    private void HideBack()
    {
        FindObjectOfType<LoginController>().loginButtons.gameObject.SetActive(true);
        Hide();
    }

    private void OnHideComplete()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }

}
