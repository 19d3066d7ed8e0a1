// What the pet, daily bonus, online wheel, reward and activity prefabs hold beyond their scripts'
// fields: children found by path, the components the scripts fetch and the buttons that call them.
// Blank placeholders only.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The object (or a component's object) with these components added.</summary>
		static GameObject PetWith(object o, params Type[] types)
		{
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			foreach (Type t in types) if (go.GetComponent(t) == null) go.AddComponent(t);
			return go;
		}

		static object PetField(object script, string name)
		{
			return script.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(script);
		}

		static readonly int petShapes = Shape("UI/UI_Pet", go =>
		{
			UIPet ui = go.GetComponent<UIPet>();
			PetWith(go, typeof(Canvas));
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			PetWith(ui.newFish, typeof(Image));
			Placeholders.Child(ui.head.transform, "PaoPao", typeof(PetControl));
		}) + Shape("UI/UI_PetQuickPayment", go =>
		{
			// The food offer: its buy button and its close.
			UIPetQuickPayment ui = go.GetComponent<UIPetQuickPayment>();
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			Placeholders.Child(go.transform, "Container/PayIcon", typeof(UpdatePayIcon));
			Calls(ui.btn, ui.Pay);
			Calls(Placeholders.Child(go.transform, "Container/Close"), ui.Hide);
		}) + Shape("UI/UI_PetTip", go => PetWith(Placeholders.Child(go.transform, "Container", typeof(Popup)), typeof(Button))
		) + Shape("Pet/Cat", go =>
		{
			// The cat: its animator and the bubbles over its head (the first one is tapped).
			PetWith(go, typeof(Animator));
			UIPetBubble bubble = Placeholders.Child(go.transform, "Bubble", typeof(Canvas), typeof(UIPetBubble)).GetComponent<UIPetBubble>();
			Calls(bubble.bubbles[0], bubble.OnClick);
			foreach (InteractionType t in new[] { InteractionType.fuMo, InteractionType.wanShua, InteractionType.shuiJiao })
				Placeholders.Child(bubble.bubbles[0].transform, t.ToString());
		}) + Shape("NewbieGuide/PetGuide", go =>
		{
			// The guide's hatch and confirm buttons.
			PetGuide guide = go.GetComponent<PetGuide>();
			PetWith(go, typeof(Canvas));
			Calls(guide.hatchButton, guide.OnHatch);
			Calls(guide.confirmButton, guide.OnConfirm);
		})
		// The pet guide slices the guide mask's hole image.
		+ Shape("NewbieGuide/NewbieGuide", go => PetWith(go.GetComponent<NewbieGuide>().mask.clickArea, typeof(Image))
		) + Shape("NewbieGuide/PetEgg", go =>
		{
			PetWith(go, typeof(Animator));
			Placeholders.Child(go.transform, "Canvas", typeof(Canvas));
		}) + Shape("UI/UI_DailyBonus", go =>
		{
			// The days' list: a scroll view of 640 x 130 items, its mask a week high.
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			GameObject view = Placeholders.Child(go.GetComponent<UIDailyBonus>().list, "Scroll", typeof(ScrollRect), typeof(VirtualList));
			RectTransform mask = (RectTransform)Placeholders.Child(view.transform, "Mask", typeof(RectMask2D)).transform;
			mask.sizeDelta = new Vector2(640, 130 * 7);
			view.GetComponent<ScrollRect>().content = (RectTransform)Placeholders.Child(mask, "Content", typeof(VerticalLayoutGroup)).transform;
			view.GetComponent<VirtualList>().itemMaxWidth = 640;
			view.GetComponent<VirtualList>().itemMaxHeight = 130;
		}) + Shape("UI/UI_DailyBonusItem", go => PetWith(go.GetComponent<UIDailyBonusItem>().numImg, typeof(LayoutElement))
		) + Shape("UI/UI_Online", go =>
		{
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			for (int i = 0; i < 8; i++) Placeholders.Child(go.transform, "Container/box/" + i);
			UIOnline ui = go.GetComponent<UIOnline>();
			foreach (string f in new[] { "lottery", "shine" })
				PetWith(PetField(ui, f), typeof(Image));
		}) + Shape("UI/UI_OnlineItem", go =>
		{
			PetWith(go, typeof(Image));
			Placeholders.Child(go.transform, "icon", typeof(Image));
		}) + Shape("UI/UI_OnlineReward", go =>
		{
			// The prize and its close.
			PetPopups(go, "mask", "sp");
			Calls(Placeholders.Child(go.transform, "Container/Close"), go.GetComponent<UIOnlineReward>().Hide);
		}) + Shape("UI/UI_OnlineDes", go => PetPopups(go, "mask")
		) + Shape("UI/UI_PushReward", go =>
		{
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			Placeholders.Child(go.transform, "Container/Background/Text", typeof(Text));
			// Its close: the gift's coins go to the counter once it is closed.
			Calls(Placeholders.Child(go.transform, "Container/Close"), go.GetComponent<UIPushReward>().Hide);
		}) + Shape("UI/ActivityCenter", go =>
		{
			// The panel: its list of activity buttons and the button that spreads it.
			Placeholders.Child(go.transform, "Container/List/Buttons", typeof(VerticalLayoutGroup));
			Placeholders.Child(go.transform, "Container/Spread", typeof(Button), typeof(ActiveSpread));
			Placeholders.Child(go.transform, "Container/Spread/Icon", typeof(Image));
			Placeholders.Child(go.transform, "Container/Spread/Point");
		}) + Shape("Wheel/Wheel", go =>
		{
			// The cash king's banner: its name and money, filled by the wheel's updateData message.
			foreach (string attr in new[] { "name", "money" })
				Placeholders.Child(go.transform, "CashKingBanner/" + attr, typeof(Text), typeof(UITextManager)).GetComponent<UITextManager>().attr = attr;
		}) + Shape("UI/ActButton", go =>
		{
			PetWith(go, typeof(Button), typeof(LayoutElement));
			Placeholders.Child(go.transform, "Icon", typeof(Image));
			Placeholders.Child(go.transform, "Point");
		});

		/// <summary>A popup in a Container child; the named fields' objects are images in a layout.</summary>
		static void PetPopups(GameObject go, params string[] images)
		{
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			Component script = go.GetComponents<MonoBehaviour>()[0];
			foreach (string f in images)
				PetWith(PetField(script, f), typeof(Image), typeof(LayoutElement));
		}
	}
}
