/*
 * Expands and collapses a stack of buttons by tweening the layout spacing. At start the spacing is
 * minus the first button's height, so the buttons overlap and are hidden. A click shows them and
 * tweens the spacing to 0 or back.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class ActivityButton : MonoBehaviour
{
	private VerticalLayoutGroup verticalLayout;
	private bool isOpen;
	private float distance;

	private bool btnsActive { set {
			int count = verticalLayout.transform.childCount;
			for(int i = 0; i < count; ++i) {
				verticalLayout.transform.GetChild(i).gameObject.SetActive(value);
			}
		}
	}

	void Awake()
	{
		verticalLayout = transform.parent.GetChild(0).GetComponent<VerticalLayoutGroup>();
	}
		
	void Start ()
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
		distance = verticalLayout.transform.GetChild(0).GetComponent<LayoutElement>().preferredHeight;
		distance = -distance;
		verticalLayout.spacing = distance;
		btnsActive = false;
	}

	private void OnClick()
	{
		btnsActive = true;
		HOTween.Kill(transform);
		HOTween.To(verticalLayout,0.3f,new TweenParms().Prop("spacing",isOpen ? distance : 0).OnComplete(()=>{
			// isOpen has already flipped by the time the tween completes, so only a finished close
			// hides the buttons.
			if(!isOpen)
			{
				btnsActive = false;
			}
		}));
		isOpen = !isOpen;
	}
}
