/*
 * Stolen-cash label that drops into place. SetMoney formats the amount and stretches the shadow by
 * the text's character count. Play then, over 0.8 seconds, moves the text down two units while
 * fading it in. It also shrinks the shadow from 1.6 times its size while fading that in. After 0.2
 * seconds a bounce sound plays, and for a goal the shared coin effect appears at the parent's
 * pose, with a louder sound for a cash king.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
public class StealMoney : MonoBehaviour {
    public TextMesh textMesh;
    public Image shadow;
    private Vector3 fallPosition;
    private Vector3 landingPosition;
    private Color fallColor;
    private Color landingColor;
    private Color shadowFallColor;
    private Color shadowLandingColor;
    void Awake() {
        landingPosition = textMesh.transform.localPosition;
        fallPosition = landingPosition + Vector3.up * 2;
        landingColor = fallColor = textMesh.color;
        // The fall colours equal the landing colours with alpha 0, so both elements fade in while
        // they land.
        fallColor.a = 0;
        shadowFallColor =shadowLandingColor = shadow.color;
        shadowFallColor.a = 0;
        gameObject.SetActive(false);
    }
    public void SetMoney(long money) {
        textMesh.text = Utils.FormatNum(money);
        // A five-character string gives the shadow an x scale of 5. Play uses this scale as its
        // landing size, so SetMoney must run first.
        shadow.transform.localScale = new Vector3(textMesh.text.Length, 1, 1);
    }
    public IEnumerator Play(bool isGoal, bool isCashKing = false){
        gameObject.SetActive(true);
        textMesh.transform.localPosition = fallPosition;
        textMesh.color = fallColor;
        Vector3 shadowScale = shadow.transform.localScale;
        shadow.transform.localScale = shadowScale * 1.6f;
        shadow.color = shadowFallColor;
        float duration = 0.8f;
        HOTween.To(shadow.transform, duration, new TweenParms().Prop("localScale", shadowScale).Ease(EaseType.EaseOutBounce));
        HOTween.To(shadow, duration, new TweenParms().Prop("color", shadowLandingColor).Ease(EaseType.EaseOutQuart));
        HOTween.To(textMesh.transform, duration, new TweenParms().Prop("localPosition", landingPosition).Ease(EaseType.EaseOutBounce));
        HOTween.To(textMesh, duration, new TweenParms().Prop("color", landingColor).Ease(EaseType.EaseOutQuart));
        yield return new WaitForSeconds(0.2f);
        AudioPlayer.Play("StealCashBounce.mp3");
        if (isGoal) {
            GameObject effect = Effects.coinEffect;
            effect.SetActive(true);
            effect.transform.position = transform.parent.position;
            effect.transform.eulerAngles = transform.parent.eulerAngles;
            AudioPlayer.Play(isCashKing ? "WheelGoldExcellent.mp3" : "WheelGoldLarge.mp3");
        }
    }
}
