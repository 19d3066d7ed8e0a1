// What the shop's prefabs hold beyond their scripts' fields: the popups' containers, the product
// list (a virtual list whose rows a vertical layout stacks), the rows' texts, the pay type button,
// the first-pay offer's texts, countdown and buttons, the quick payment's texts and buttons, the
// card-code dialog's buttons.
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static readonly int shop = Shape("UI/UI_Shop", go =>
		{
			UIShop ui = go.GetComponent<UIShop>();
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			VirtualList list = Placeholders.Child(go.transform, "Container/List", typeof(ScrollRect), typeof(VirtualList)).GetComponent<VirtualList>();
			list.itemMaxWidth = 600;
			list.itemMaxHeight = 150;
			GameObject view = Placeholders.Child(list.transform, "Viewport", typeof(RectMask2D));
			((RectTransform)view.transform).sizeDelta = new Vector2(620, 610);
			ui.listContent.SetParent(view.transform, false);
			ui.listContent.gameObject.AddComponent<VerticalLayoutGroup>();
			list.GetComponent<ScrollRect>().content = (RectTransform)ui.listContent;
			UIShopTitles t = ui.titles;
			foreach (GameObject balance in new[] { t.money, t.spin, t.food, t.wanted, t.diamond }) Placeholders.Child(balance.transform, "Text", typeof(Text));
		});
		// A virtual list's placeholder row takes its size from its LayoutElement.
		static readonly int listItem = Shape("UI/VirtualListItem", go => go.AddComponent<LayoutElement>());
		// A row: its amount texts (plain, or old and new with a bonus flag).
		static readonly int shopRow = Shape("UI/UI_ShopListItem", ShopRow);
		static readonly int shopProp = Shape("UI/UI_ShopListProp", ShopRow);
		static void ShopRow(GameObject go)
		{
			Placeholders.Child(go.transform, "original", typeof(Text));
			Placeholders.Child(go.transform, "send/new", typeof(Text));
			Placeholders.Child(go.transform, "send/old", typeof(Text));
			Placeholders.Child(go.transform, "flag/Text", typeof(Text));
		}
		static readonly int payTypeBtn = Shape("UI/PayTypeBtn", go =>
		{
			go.AddComponent<Button>();
			Placeholders.Child(go.transform, "Icon", typeof(Image));
		});
		static readonly int quickPayment = Shape("UI/UI_QuickPayment", go =>
		{
			UIQuickPayment ui = go.GetComponent<UIQuickPayment>();
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			// Its buy button, the shop's other offers and its close.
			Calls(ui.btn.gameObject, ui.Buy);
			Calls(Placeholders.Child(go.transform, "Container/More"), ui.More);
			Calls(Placeholders.Child(go.transform, "Container/Close"), ui.Hide);
			foreach (string attr in new[] { "price", "moneyNum", "energyNum", "DisRate" })
			{
				Placeholders.Child(go.transform, "Container/" + attr, typeof(Text), typeof(UITextManager)).GetComponent<UITextManager>().attr = attr;
			}
		});
		static readonly int firstPay = Shape("UI/UI_FirstPay", go =>
		{
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			foreach (string path in new[] { "Body/Button/Text", "Body/BackGround/kuang/Goods/GoldNum", "Body/BackGround/kuang/Goods/SpinNum" })
			{
				Placeholders.Child(go.transform, "Container/" + path, typeof(Text));
			}
			Placeholders.Child(go.transform, "Container/Body/Button/diamond");
			Placeholders.Child(go.transform, "Container/Body/BackGround/MoneyOff/ixnelix");
			Placeholders.Child(go.transform, "Container/Body/BackGround/bluepayImg");
			((RectTransform)go.transform.Find("Container/Body/BackGround/kuang/Goods")).sizeDelta = new Vector2(400, 60);
			for (int i = 0; i < 6; i++) Placeholders.Child(go.transform, "Container/Body/BackGround/Naozhong/num" + i + "/Text", typeof(Text));
			// The price is on its buy button; beside it, its close.
			UIFirstPay ui = go.GetComponent<UIFirstPay>();
			Calls(go.transform.Find("Container/Body/Button").gameObject, ui.BuyDelegate);
			Calls(Placeholders.Child(go.transform, "Container/Body/Close"), ui.CloseDelegate);
		});
		static readonly int verification = Shape("UI/UI_Verification", go =>
		{
			UIVerification ui = go.GetComponent<UIVerification>();
			Placeholders.Child(ui.popUp.transform, "BG/Close", typeof(Button));
			Placeholders.Child(ui.popUp.transform, "BG/Layout/OK", typeof(Button));
			Placeholders.Child(go.transform, "Mask");
		});
	}
}
