/*
 * Makes each bling image sparkle. It spins at a random 25–35 degrees per second and keeps fading
 * in and out at a random spot within 110 units of its parent's centre. CanvasGroups and speeds are
 * cached on the first enable; each later enable kills the old tweens and restarts every bling.
 */
using UnityEngine;
using Holoville.HOTween;

public class EggBling : MonoBehaviour{
	public RectTransform[] blings;
	private CanvasGroup[] groups;
	private float[] speeds;
	void OnEnable(){
		if(groups == null){
			groups = new CanvasGroup[blings.Length];
			speeds = new float[blings.Length];
			for (int i = 0; i < groups.Length; i++) {
				groups[i] = blings[i].GetComponent<CanvasGroup>();
				groups[i].alpha = 0;
				speeds[i] = Random.Range(25f, 35f);
			}
		}
		for (int i = 0; i < blings.Length; i++) {
			HOTween.Kill(groups[i]);
			Show(i);
		}
	}

	void Update(){
		for (int i = 0; i < blings.Length; i++) {
			RectTransform bling = blings[i];
			bling.localEulerAngles += Vector3.forward * speeds[i] * Time.deltaTime;
		}
	}

	void Show(int index){
		groups[index].alpha = 0;
		blings[index].anchoredPosition = Random.insideUnitCircle * 110;
		HOTween.To(groups[index], Random.Range(1f, 2f), new TweenParms().Prop("alpha", 1).OnComplete(()=> {
			HOTween.To(groups[index], Random.Range(1f, 2f), new TweenParms().Prop("alpha", 0).OnComplete(()=> {
				// The fade chain restarts only while the object is still active, so disabling the
				// object ends the loop.
				if(gameObject.activeInHierarchy){
					Show(index);
				}
			}));
		}));
	}

}
