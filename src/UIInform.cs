/*
 * Shows one lazily loaded notice popup about actions taken against the player, such as attacks,
 * shields and steals. Show builds the localized message, and ShowPanle sets the icon and starts
 * the popup and a five-second auto-hide. Update resizes the box once the text has been laid out. A
 * steal notice also plays an octopus animation attached to the camera.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIInform : MonoBehaviour {
	#region defines

	private static UIInform root;
	private Popup popup;
	private GameObject octopus;

	public RectTransform container;
	public Image icon;
	public Text content;
	public Sprite attack;
	public Sprite shield;
	public Sprite pet;
	public Sprite destroy;
	public Sprite steal;
	/// <summary>
	/// The prefab sizes are saved in Awake and used as the base height and the width limit when the
	/// box is resized.
	/// </summary>
	private Vector2 initSizeDetal;
	private Vector3 initContentSizeDetal;
	
	private bool textChanged;

	void Awake()
	{
		initSizeDetal = container.sizeDelta;
		initContentSizeDetal = content.rectTransform.sizeDelta;
	}

	void Update()
	{
		if(textChanged && popup.visible)
		{
			textChanged = false;
			// Each line after the first adds 20 units of height; for example, three lines add 40.
			container.sizeDelta = initSizeDetal + Vector2.up * (content.cachedTextGenerator.lineCount - 1) * 20;
			// The width follows the text's preferred width, rounded with floor(x+1), and is never
			// more than the prefab width.
			float width = Mathf.Floor(content.preferredWidth + 1);
			content.rectTransform.sizeDelta = new Vector2(width > initContentSizeDetal.x?initContentSizeDetal.x:width,initContentSizeDetal.y);
		}
	}

	#endregion

	#region life cycle

	public static IEnumerator Show(HandleType type,string text,string building = null,int money = 0,string petName = null)
	{
		if(root == null)
		{ 
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Inform");
			yield return request;
			root = (Instantiate(request.asset as GameObject) as GameObject).GetComponent<UIInform>();
			root.popup = root.transform.GetChild(0).GetComponent<Popup>();
			root.popup.gameObject.SetActive(false);
		}

		// A notice that arrives while another is visible is dropped, not queued.
		if(root.popup.visible) yield break;

		switch(type)
		{
		case HandleType.Attack:
			text = Utils.Format(Language.GetText("LBSRV.tip.attack"),text,building);
			break;
		case HandleType.Destroy:
			text = Utils.Format(Language.GetText("LBSRV.tip.destroy"),text,building);
			break;
		case HandleType.Shield:
			text = Utils.Format(Language.GetText(string.IsNullOrEmpty(petName)?"LBSRV.tip.shield":"LBSRV.tip.petShield"),text);
			break;
		case HandleType.Steal:
			text = DisposeContent(text);
			text = Utils.Format(Language.GetText("LBSRV.tip.steal"),text,Utils.FormatNum(money));
			break;	
		}

		root.ShowPanle(type,text,petName);

		// Waiting one frame lets the new text be laid out before Update measures its lines.
		yield return 0;
		
		root.textChanged = true;
	}

	/// <summary>
	/// Keeps characters while the sum of their advances at the font size stays at 200 or below; the
	/// first character that goes past 200 ends the loop.
	/// </summary>
	private static string DisposeContent(string str)
	{
		Font font = root.content.font;
		int size = font.fontSize;
		font.RequestCharactersInTexture(str,size,FontStyle.Normal);
		string value = string.Empty;
		CharacterInfo info;
		float width = 0;
		for(int i = 0;i < str.Length;i++)
		{
			font.GetCharacterInfo(str[i],out info,size);
			width += info.advance;
			if(width <= 200)
			{
				value = string.Format("{0}{1}",value,str[i]);
			}else
			{
				break;
			}
		}
		return value;
	}

	public static IEnumerator Initialize()
	{
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Inform");
		yield return request;
		root = (Instantiate(request.asset as GameObject) as GameObject).GetComponent<UIInform>();
		root.popup = root.transform.GetChild(0).GetComponent<Popup>();
		root.popup.gameObject.SetActive(false);
	}

	private void ShowPanle(HandleType type,string text,string petName = null)
	{
		//set icon
		switch(type)
		{
		case HandleType.Shield:
			icon.sprite = string.IsNullOrEmpty(petName)?shield:pet;
			break;
		case HandleType.Attack:
		case HandleType.Destroy:
			icon.sprite = attack;		
			break;
		case HandleType.Steal:
			// Stopping all coroutines restarts the octopus, and it also stops any earlier AutoHide
			// or popup routine running on this component.
			StopAllCoroutines();
			StartCoroutine(PlayOctopus());
			icon.sprite = steal;
			break;
		}
		icon.SetNativeSize();
		icon.transform.localScale = Vector3.one * (type == HandleType.Shield?0.96f:1.2f);
		content.text = text;	
		
		StartCoroutine(popup.Show(false));
		StartCoroutine(AutoHide());
		textChanged = true;
	}

	//Octopus
	private IEnumerator PlayOctopus()
	{
		if(octopus == null)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Island/UserBeStole");
			yield return request;
			octopus = (Instantiate(request.asset) as GameObject).transform.GetChild(0).gameObject;
			octopus.transform.parent.SetParent(Global.camera.transform,false);
		}
		octopus.SetActive(true);
		yield return new WaitForSeconds(1.7783333f);
		octopus.SetActive(false);
	}

	private IEnumerator AutoHide()
	{
		// Turns off the NewbieGuide click and swipe input for the five seconds the notice stays
		// up.
		NewbieGuide.clickAndSwipeEnabled = false;
		yield return new WaitForSeconds(5f);
		StartCoroutine(popup.Hide(false));
		NewbieGuide.clickAndSwipeEnabled = true;
	}

	#endregion
}
