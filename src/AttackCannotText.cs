/*
 * Toggles this object; on show it grows from half to full size over half a second with an
 * overshooting ease.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class AttackCannotText : MonoBehaviour {
    
    public void SetActive(bool isShow){
		gameObject.SetActive (isShow);

        if (isShow)
        {
            transform.localScale = 0.5f * Vector3.one;
            HOTween.To(transform,0.5f,new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        }
    }
}
