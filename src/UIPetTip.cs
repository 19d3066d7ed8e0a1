/*
 * Shows the pet tips popup, loading its prefab asynchronously the first time. The new copy's Awake
 * sets the static reference that ShowPanel then uses, and logout clears it so the next Show loads
 * a fresh instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIPetTip : MonoBehaviour {

	[SerializeField]
	private GameObject mask;
	[SerializeField]
	private Text[] tips;

	private Popup popUp;
	private static UIPetTip petTip;

	public static void Show()
	{
		CoroutineProxy.Start(ShowPanel());
	}

	static IEnumerator ShowPanel()
	{
		if(petTip == null) {
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_PetTip");
			yield return request;
			// Awake of the new instance assigns petTip, which the following lines rely on.
			Instantiate(request.asset as GameObject);
		}
		CoroutineProxy.Start(petTip.popUp.Show(false));
		petTip.mask.SetActive(true);
		BackInfo info = new BackInfo(petTip.name);
		info.close = petTip.Hide;
		EventCenter .Invoke("WindowChange", info);
	}

	void Awake()
	{
		petTip = this;
		popUp = GetComponentInChildren<Popup>();
		popUp.GetComponentInChildren<Button>().onClick.AddListener(Hide);
		EventCenter.AddListener("Logout", OnLogout);
		petTip.mask.SetActive(false);
	}
	
	void Start()
	{
		// Appends the energy each tip grants: +1, +600 and +50.
		tips[0].text = string.Format("{0}, {1}+1", tips[0].text, Language.GetText("UI.Pet.desc.energy"));
		tips[1].text = string.Format("{0}, {1}+600", tips[1].text, Language.GetText("UI.Pet.desc.energy"));
		tips[2].text = string.Format("{0}, {1}+50", tips[2].text, Language.GetText("UI.Pet.desc.energy"));
	}

	void Hide()
	{
		StartCoroutine(popUp.Hide(false));
		petTip.mask.SetActive(false);
		BackInfo info = new BackInfo(petTip.name);
		EventCenter.Invoke("CloseWindow", info);
	}

	private void OnLogout(object obj) {
		petTip = null;
	}
}
