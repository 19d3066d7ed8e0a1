// What the wheel's prefab holds beyond its scripts' fields (its body, energy bar, button and prize
// effects found by path), and what the attack and steal prefabs hold.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static readonly int wheel = Shape("Wheel/Wheel", go =>
		{
			Wheel w = go.GetComponent<Wheel>();
			// The body's meshes take the island's wheel texture; the rotating part holds the mask mesh.
			w.wheelBody.name = "WheelBody";
			w.staticDecoration.gameObject.AddComponent<MeshRenderer>();
			w.cashKingPanel.gameObject.AddComponent<MeshRenderer>();
			w.rotate = Placeholders.Child(w.wheelRotate.transform, "Rotate", typeof(MeshRenderer)).transform;
			// The button's moving part.
			w.wheelButton.transform.SetParent(Placeholders.Child(go.transform, "Button").transform, false);
			w.wheelButton.name = "Container";
			// The energy bar: its texts on the body's canvas, its mesh beside the canvas.
			GameObject canvas = Placeholders.Child(w.wheelBody, "Canvas", typeof(WheelEnergy));
			Placeholders.Child(canvas.transform, "Container/Energy", typeof(Text));
			Placeholders.Child(canvas.transform, "Container/ExtraText/nextTime");
			Placeholders.Child(canvas.transform, "Container/ExtraText/ExtraSpins");
			// The cash king's banner.
			Placeholders.Child(canvas.transform, "Container/CashKing");
			Placeholders.Child(w.wheelBody, "Energy/EnergyHolder");
			w.wheelBody.Find("Energy").gameObject.AddComponent<MeshRenderer>();
			Placeholders.Child(go.transform, "Effect/CashKing");
			// The prize effects (the energy's has an animation); the shield's rotation ends with an
			// animation event.
			foreach (string name in new[] { "Coins01", "Coins02", "Coins03", "Light", "Steal", "Energy", "BuyEnergy", "ShieldToWater", "MountEffect", "HeadEffect", "NewIslandEffect" })
				Placeholders.Child(w.wheelEffect.transform, name).SetActive(false);
			Placeholders.Child(w.wheelEffect.transform, "Energy/Animation", typeof(Animation));
			// Ten slots, each with its value's picture; the cash king's head is a picture that a steal copies.
			w.wheelEffect.texts = new Image[10];
			for (int i = 0; i < 10; i++) w.wheelEffect.texts[i] = Placeholders.Child(w.wheelEffect.transform, "Texts/" + i, typeof(Image)).GetComponent<Image>();
			w.wheelEffect.head.AddComponent<Image>();
			GameObject shield = Placeholders.Child(w.wheelEffect.transform, "Shield", typeof(ShieldRotate));
			shield.GetComponent<Animator>().runtimeAnimatorController = Ended("RotateFinished");
			shield.SetActive(false);
		});

		// The splash a prize's landing shows.
		static readonly int splash = Shape("Island/Splash", go => Placeholders.Child(go.transform, "wheel_splash"));

		// The main screen's panels: the coins on the left, the shields (won ones fly to the next) on
		// the right; its updateData message fills the coins and shows as many shields as the island has.
		static readonly int main = Shape("UI/UI_Main", go =>
		{
			UITextManager coins = Placeholders.Child(go.transform, "Left/Money", typeof(Text), typeof(MainUIMoney), typeof(UITextManager)).GetComponent<UITextManager>();
			coins.attr = "money";
			coins.languageAttr = "";
			Placeholders.Child(go.transform, "Right/Shield", typeof(Image));
			for (int i = 1; i <= 3; i++) Placeholders.Child(go.transform, "Right/Shield" + i, typeof(Image), typeof(Animator), typeof(UIImageManager)).GetComponent<UIImageManager>().attr = "dun" + i;
		});

		// The attack's parts: the cannon (its animations, the barrel's bone), the shell (a falling
		// body whose box meets the shield) and the target panel (three tabs, the target's head).
		static readonly int attack = Shape("Island/AttackCannon", go =>
		{
			go.AddComponent<Animation>();
			Placeholders.Child(go.transform, "Dummy001/Bone007");
		}) + Shape("Island/AttackShell", go =>
		{
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<Autorotation>();
		}) + Shape("UI/AttackTargetPanel", go =>
		{
			AttackTargetPanel p = go.GetComponent<AttackTargetPanel>();
			// The list (its mask shows ten rows) beside the frame that the tabs show and hide.
			RectTransform mask = (RectTransform)Placeholders.Child(p.virtualList.transform, "Mask", typeof(RectMask2D)).transform;
			mask.sizeDelta = new Vector2(600, 1200);
			p.virtualList.GetComponent<ScrollRect>().content = (RectTransform)Placeholders.Child(mask, "Content", typeof(VerticalLayoutGroup)).transform;
			p.virtualList.itemMaxWidth = 600;
			p.virtualList.itemMaxHeight = 120;
			TabGroup tabs = p.tabGroup;
			tabs.buttons = tabs.buttons.Take(3).ToArray();
			tabs.gameObject.AddComponent<AttackLoadAnim>();
			Placeholders.Child(tabs.transform, "HeadContainer", typeof(CanvasGroup));
			Placeholders.Child(tabs.transform, "Nick");
			Placeholders.Child(tabs.transform, "Loading");
		});

		// The attacked owner's head, with a shield's or a pet's picture over it.
		static readonly int attackUser = Shape("UI/AttackTargetUser", go =>
		{
			AttackTargetUser u = go.GetComponent<AttackTargetUser>();
			u.shield.gameObject.AddComponent<Image>();
			u.pet.gameObject.AddComponent<Image>();
		});

		// The result of an attack or a steal: its five icons (the last a pet's, with a shadow).
		static readonly int confirm = Shape("UI/ConfirmPanel", go =>
		{
			ConfirmPanel c = go.GetComponent<ConfirmPanel>();
			c.icons = new Sprite[5];
			for (int i = 0; i < 5; i++) c.icons[i] = new Sprite { name = "icon" + i };
			c.icon.gameObject.AddComponent<Shadow>();
		});

		// The island buttons of the attack and the steal are buttons.
		static readonly int selects = Shape("UI/AttackSelect", go => Tappable(go.GetComponent<AttackSelect>().buttons))
			+ Shape("UI/StealSelect", go => Tappable(go.GetComponent<StealSelect>().buttons))
			+ Shape("UI/CashKingPanel", go =>
			{
				Tappable(go.GetComponent<StealSelect>().buttons);
				Placeholders.Child(go.transform, "Popup", typeof(Popup));
				CashKingPanel c = go.GetComponent<CashKingPanel>();
				c.head.transform.SetParent(Placeholders.Child(c.headContainer, "Mask").transform, false);
			});

		static void Tappable(IslandButton[] buttons)
		{
			foreach (IslandButton b in buttons) b.gameObject.AddComponent<Button>();
		}

		// The shield over an island is a prefab of its own (not a part of the assets' holder), its
		// collider tagged as the island's.
		static readonly int shieldPrefab = Shape("Common/GameAssets", go =>
		{
			GameObject shield = go.GetComponent<GameAssets>().shiledPrefab;
			shield.transform.SetParent(null, false);
			Placeholders.With<Shield>(shield.transform);
			shield.AddComponent<SphereCollider>();
			shield.tag = "Island";
		});

		// The camera stands back from the islands (the cannon aims ahead of it).
		static readonly int camera = Shape("Scene1", go => Global.camera.transform.position = new Vector3(0, 0, -10));

		// The wheel bundle's decoration is a mesh.
		static readonly int decoration = Shape("Scene0", go => EngineHost.RegisterPrefab("Decoration", () => new GameObject("Decoration", typeof(MeshRenderer))));

		/// <summary>An animator controller whose one clip calls this function at its end.</summary>
		static RuntimeAnimatorController Ended(string function)
		{
			var clip = new AnimationClip();
			clip.AddEvent(new AnimationEvent { functionName = function, time = clip.length });
			return new RuntimeAnimatorController { animationClips = new[] { clip } };
		}
	}
}
