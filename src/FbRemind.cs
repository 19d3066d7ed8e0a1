/*
 * Shows a reminder dialog with confirm and cancel buttons. Each click runs the matching optional
 * callback, and then Hide destroys the dialog. Show pops the dialog in and posts WindowChange with
 * HideBack as its close action, which re-enables the login buttons. Hide posts CloseWindow.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Holoville.HOTween;

public class FbRemind : MonoBehaviour {
    public CanvasGroup fbRemind;
    public Button confirmButton;
    public Button cancelButton;
    public UnityAction OnCancel;    
    public UnityAction OnConfirm;

    void Awake()
    {
        transform.localScale = Vector3.one * 0.8f;
    }

    void OnEnable()
    {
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

    public void Show()
    {
        gameObject.SetActive(true);
        fbRemind.blocksRaycasts = true;
        HOTween.Kill(transform);
        // The scale is reset to 0.8 after the kill, so every Show pops in from the same size even
        // when an earlier tween was cut off.
        transform.localScale = Vector3.one * 0.8f;
        HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one));
		BackInfo backinfo = new BackInfo(name);
		backinfo.close = HideBack;
		EventCenter.Invoke("WindowChange", backinfo);
    }

    public void Hide()
    {
        fbRemind.blocksRaycasts = false;
        // Unity destroys the object at the end of the frame, so name can still be read for the
        // CloseWindow event below.
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();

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
