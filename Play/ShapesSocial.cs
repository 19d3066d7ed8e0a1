// What the friends, free spins, invite, ranking, bounty and message prefabs hold beyond their
// scripts' fields: children found by path, the popups, the virtual lists' scroll views, the
// components the scripts fetch, the buttons that call them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>A virtual list's scroll view: a mask width x height over a column of rows.</summary>
		static ScrollRect SocialList(VirtualList list, float width, float height)
		{
			ScrollRect scroll = list.GetComponent<ScrollRect>() ?? list.gameObject.AddComponent<ScrollRect>();
			RectTransform mask = (RectTransform)Placeholders.Child(list.transform, "Mask", typeof(RectMask2D)).transform;
			mask.sizeDelta = new Vector2(width, height * 16);
			scroll.content = (RectTransform)Placeholders.Child(mask, "Content", typeof(VerticalLayoutGroup)).transform;
			list.itemMaxWidth = width;
			list.itemMaxHeight = height;
			return scroll;
		}

		static void SocialWith(GameObject go, params Type[] types)
		{
			foreach (Type t in types) if (go.GetComponent(t) == null) go.AddComponent(t);
		}

		/// <summary>A panel that lists texts one by one: its content, header text and button.</summary>
		static void SocialGroup<T>(GameObject panel, string button) where T : Component
		{
			Placeholders.With<UIGroupAppear>(panel.transform);
			Placeholders.With<T>(panel.transform);
			Placeholders.Child(panel.transform, "Content/Text", typeof(Text));
			Placeholders.Child(panel.transform, button, typeof(Button));
		}

		static readonly int social = Shape("UI/UI_FreeSpins", go =>
		{
			UIFreeSpins ui = go.GetComponent<UIFreeSpins>();
			Placeholders.Child(go.transform, "Container/Body/Head/Close", typeof(Button));
			SocialList(ui.virtualList, 600, 120);
			// The "+n" and daily-most notices over the energy count.
			Placeholders.Child(go.transform, "Container/Body/Add", typeof(Text), typeof(UIFreeSpinsAdd));
			Placeholders.Child(go.transform, "Container/Body/Max", typeof(UIFreeSpinsMax));
		}) + Shape("UI/UI_FreeSpins_Boom", go => go.GetComponent<UIFreeSpinsBoom>().Get.AddComponent<Button>()
		) + Shape("UI/UI_Friends", go =>
		{
			UIFriends ui = go.GetComponent<UIFriends>();
			Transform c = Placeholders.Child(go.transform, "Container", typeof(Popup)).transform;
			foreach (GameObject panel in new[] { ui._connectFB, ui._friendInvite, ui._friendInvitedAll, ui._noFriendsInvite, ui._getReward, ui._mask }) panel.transform.SetParent(c, false);
			ui.virtualList.transform.SetParent(ui._friendInvite.transform, false);
			SocialList(ui.virtualList, 500, 100);
			// The guest's connect prompt, the reward and the all-invited notices list their texts.
			SocialGroup<UIConnectFB>(ui._connectFB, "Button");
			Calls(ui._connectFB.transform.Find("Button"), ui._connectFB.GetComponent<UIConnectFB>().FBLogin);
			SocialGroup<UIfriendsGetReward>(ui._getReward, "OK");
			// The invite button sends the picked friends their requests; the reward's OK takes it.
			Calls(Placeholders.Child(ui._friendInvite.transform, "Invite"), ui.Invite);
			Calls(ui._getReward.transform.Find("OK"), ui.GetReward);
			SocialGroup<UIfriendsInviteAll>(ui._friendInvitedAll, "OK");
			Placeholders.Child(ui._friendInvite.transform, "ProgressBar/Mask");
			Placeholders.Child(ui._friendInvite.transform, "Content/Wrapper/SelectAll");
			Placeholders.Child(ui._friendInviteItem.transform, "CheckBox/Checked", typeof(Image));
		}) + Shape("UI/UI_ActivityInvite", go =>
		{
			InviteActivities ui = go.GetComponent<InviteActivities>();
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			SocialList(ui.virtualList, 600, 120);
		}) + Shape("UI/UI_ActivityInviteItem", go => Placeholders.Child(go.GetComponent<InviteActivityItem>().btn.transform, "Button", typeof(Button))
		) + Shape("UI/ConnectFBReward", go =>
		{
			// The reward's popup and its claim button.
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			Calls(Placeholders.Child(go.transform, "Container/Claim"), go.GetComponent<ConnectFBReward>().OnGetReward);
		}) + Shape("UI/ExceedFriend", go =>
		{
			Placeholders.Child(go.transform, "Container", typeof(Popup));
			Placeholders.Child(go.transform, "Mask", typeof(Image));
			// The rows that slide are the friend rows.
			for (int i = 0; i < 5; i++)
			{
				go.GetComponent<ExceedFriend>().objs[i] = Placeholders.Child(go.transform, "Container/friend" + i);
				Placeholders.Child(go.transform, "Container/friend" + i + "/RankText", typeof(Text));
				Placeholders.Child(go.transform, "Container/friend" + i + "/name", typeof(Text));
			}
		}) + Shape("UI/LeaderboardPanel", go =>
		{
			LeaderboardPanel ui = go.GetComponent<LeaderboardPanel>();
			// Each tab's list is its scroll view.
			for (int i = 0; i < 2; i++) ui.scrollRects[i] = SocialList(ui.lists[i], 600, 110);
			ui.tabGroup.buttons = ui.tabGroup.buttons.Take(2).ToArray();
			// The player's own world rank.
			UITextManager rank = Placeholders.Child(go.transform, "Self/Rank", typeof(Text), typeof(UITextManager)).GetComponent<UITextManager>();
			rank.attr = "rank";
			rank.languageAttr = "";
		}) + Shape("UI/LeaderboardItem", go =>
		{
			// A row's button beside its nick visits the player's island.
			go.GetComponent<LeaderboardListItem>().nick.name = "Nick";
			Placeholders.Child(go.transform, "Check", typeof(Button), typeof(LeaderboardCheckBtn));
		}) + Shape("UI/UI_Badman", go =>
		{
			UIBadman ui = go.GetComponent<UIBadman>();
			for (int i = 0; i < 2; i++) ui.scrollRects[i] = SocialList(ui.lists[i], 600, 110);
			ui.tabGroup.buttons = ui.tabGroup.buttons.Take(2).ToArray();
		}) + Shape("UI/UI_BadmanItem", go =>
		{
			BadmanListItem item = go.GetComponent<BadmanListItem>();
			SocialWith(item.btn, typeof(Image), typeof(Animator));
			Calls(item.btn, item.OnWantedClick);
		}) + Shape("UI/UI_Message", go =>
		{
			UIMessage ui = go.GetComponent<UIMessage>();
			// It scales away (a row's bounty button opens the next window while it does).
			Placeholders.Child(go.transform, "Container", typeof(Popup)).GetComponent<Popup>().type = PopupType.Scale;
			Placeholders.Child(go.transform, "Container/Body/Loading");
			Placeholders.Child(go.transform, "Container/Body/Content/Empty");
			ui.virtualList.transform.SetParent(Placeholders.Child(go.transform, "Container/Body/Content/List").transform, false);
			SocialList(ui.virtualList, 600, 120);
			Placeholders.Child(go.transform, "Container/Body/WantedCount/AddAni");
			// The message kinds' icons.
			go.GetComponent<ObjectCache>().objects = new[] { "system", "wanted", "defensed", "damaged", "destroyed", "steal", "selfWanted", "pet" }
				.Select(n => (UnityEngine.Object)new Sprite { name = n }).ToArray();
		}) + Shape("UI/UI_Wanted_Use", go =>
		{
			UIWantedUse ui = go.GetComponent<UIWantedUse>();
			Calls(Placeholders.Child(ui.popup.transform, "Use"), ui.OnUseClick);
		}) + Shape("UI/UI_Message_Item", go =>
		{
			// A gift's claim button and an attacker's bounty picture.
			UIMessageItem item = go.GetComponent<UIMessageItem>();
			Calls(item.RbgBtn, item.OnGetClick);
			Calls(item.WantedImage, item.OnWantedClick);
		}) + Shape("UI/UI_Wanted_Share", go => Calls(Placeholders.Child(go.GetComponent<UIWantedShare>().popup.transform, "Share"), go.GetComponent<UIWantedShare>().OnShareClick)
		) + Shape("UI/UI_Wanted_Buy", go =>
		{
			UIWantedBuy ui = go.GetComponent<UIWantedBuy>();
			SocialWith(ui.payIcon.gameObject, typeof(Image));
			Calls(ui.buyButton, ui.OnBuyClick);
		}) + Shape("UI/UI_WantedError", go =>
		{
			// Its first child is the dim mask; the message is its text.
			Placeholders.Child(go.transform, "Mask").transform.SetAsFirstSibling();
			Placeholders.Child(go.transform, "Text", typeof(Text));
		}) + Shape("UI/UI_Inform", go =>
		{
			// The notice's popup is its first child.
			GameObject c = Placeholders.Child(go.transform, "Container", typeof(Popup));
			c.transform.SetAsFirstSibling();
			go.GetComponent<UIInform>().content.font = new Font("Text");
		}) + Shape("Island/UserBeStole", go => Placeholders.Child(go.transform, "Octopus"));
	}
}
