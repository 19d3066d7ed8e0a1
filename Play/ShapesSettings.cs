// What the settings, profile, menu, guide and quit prefabs hold beyond their scripts' fields: the
// children the scripts find by path and the parts they fetch with GetComponent.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static readonly int settingsShapes = Shape("UI/FeedbackPanel", go =>
			{
				ScrollRect list = go.GetComponent<FeedbackPanel>().scrollRect;
				list.content = (RectTransform)Placeholders.Child(list.transform, "Viewport/Content").transform;
			})
			+ Shape("UI/FeedbackUserListItem", Listed) + Shape("UI/FeedbackAdminListItem", Listed) + Shape("UI/HelpListItem", Listed)
			+ Shape("NewbieGuide/GuideFreeEnergy", go =>
			{
				Placeholders.Child(go.transform, "Popup", typeof(Popup));
				Calls(Placeholders.Child(go.transform, "Popup/Button"), go.GetComponent<GuideFreeEnergy>().OnGetReward);
			})
			// The quit panel: the block behind it (its first button), its window (child 0) and the
			// logout button that goes while the game loads.
			+ Shape("UI/UI_Quit", go =>
			{
				go.AddComponent<Button>();
				Placeholders.Child(go.transform, "Window").transform.SetAsFirstSibling();
				Placeholders.With<UIQuitLogout>(go.transform.Find("logout"));
			})
			// The menu: its button (an icon in a frame) that opens and closes it, and the items the
			// player picks, each telling the menu its name.
			+ Shape("UI/UI_Menu", go =>
			{
				UIMenu menu = go.GetComponent<UIMenu>();
				Placeholders.Child(go.transform, "Container/ClickArea");
				Placeholders.Child(go.transform, "Container", typeof(Popup));
				Placeholders.Child(go.transform, "Foot/Button/Icon");
				Calls(Placeholders.Child(go.transform, "Foot/Button"), menu.ToggleMenu);
				// The items that the build shows or hides are the script's own fields.
				GameObject[] shown = { menu.inviteItem, menu.spinsItem, menu.dailyBounusItem, menu.badGuysItem };
				string[] names = { "Invite", "FreeSpins", "DailyBonus", "BadGuys" };
				for (int i = 0; i < shown.Length; i++)
				{
					shown[i].name = names[i];
					shown[i].transform.SetParent(go.transform.Find("Container"), false);
				}
				foreach (string item in new[] { "Play", "Island", "Map", "Build", "Shop", "FreeSpins", "Invite", "Leaderboards", "BadGuys", "News", "DailyBonus", "Settings", "Edit" })
					Tells(Placeholders.Child(go.transform, "Container/" + item), "menuEvt");
				// Each line that appears in turn holds its text in a frame.
				foreach (Transform line in menu.uiAppear.transform) Placeholders.Child(line, "Frame/Text");
			})
			// What the main screen shows once the guide is over: the coins' buy button and its discount.
			+ Shape("UI/UI_Main", go =>
			{
				Placeholders.Child(go.transform, "Left/BuyArea");
				Placeholders.Child(go.transform, "Left/Discount/text", typeof(Text));
			})
			// The sound slider's change.
			+ Shape("UI/SettingsPanel", go => go.GetComponent<SettingsPanel>().soundSlider.onValueChanged.AddPersistentListener(new UnityAction(go.GetComponent<SettingsPanel>().OnSoundChange)))
			// The world layer is a canvas of its own (the guide moves its plane while the wheel waits).
			+ Shape("Scene1", go => Global.canvas.world.gameObject.AddComponent<Canvas>())
			// The heads to pick (1-24) and the one shown while a Facebook picture loads (26).
			+ Shape("Common/GameAssets", go => go.GetComponent<GameAssets>().heads = Enumerable.Range(1, 26).Select(i => new Sprite { name = "head" + i }).ToArray())
			+ Shape("UI/UI_Profile", go =>
			{
				UIProfile profile = go.GetComponent<UIProfile>();
				Placeholders.Child(go.transform, "Container", typeof(Popup));
				Placeholders.Child(go.transform, "Container/Head", typeof(Image), typeof(ImgUtils)).GetComponent<ImgUtils>().attr = "head";
				Placeholders.Child(profile._EditHead.transform, "Edit/Wrapper");
				Calls(profile._EditButton, profile.ShowEditHead);
				// A head to pick: the item is named by its number, its button "h" tells the profile.
				Placeholders.With<ImgUtils>(profile.itemPrefab.transform);
				Tells(Placeholders.Child(profile.itemPrefab.transform, "h"), "profile");
			});

		/// <summary>A button whose click tells the scripts above it its name (ClickDelegate).</summary>
		static void Tells(GameObject button, string type)
		{
			ClickDelegate click = Placeholders.With<ClickDelegate>(button.transform);
			click.type = type;
			Calls(button, click.click);
		}

		/// <summary>A list's item sizes itself through its layout element.</summary>
		static void Listed(GameObject go) { go.AddComponent<LayoutElement>(); }
	}
}
