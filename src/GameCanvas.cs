/*
 * Registers itself as Global.canvas in Awake and ties raycast blocking on its CanvasGroup to the
 * model object, which is shown exactly when raycasts are not blocked.
 */
using UnityEngine;

public class GameCanvas : MonoBehaviour 
{
	public CanvasLayer content;
	public CanvasLayer popup;
	public CanvasLayer world;
	public GameObject model;

	private CanvasGroup canvasGroup;

	private void Awake()
	{
		Global.canvas = this;
		canvasGroup = GetComponent<CanvasGroup>();
		model.SetActive(!blocksRaycasts);
	}

	public bool blocksRaycasts
	{
		get
		{
			return canvasGroup.blocksRaycasts;
		}
		set
		{
			// Acts only on a real change, so repeated sets with the same value do not toggle the
			// model.
			if (blocksRaycasts != value)
			{
				canvasGroup.blocksRaycasts = value;
				model.SetActive(!value);
			}
		}
	}
}
