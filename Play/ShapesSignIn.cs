// What the sign-in area's scenes and prefabs hold beyond their scripts' fields: the first scene's
// platform manager, the top tip's text.
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		// The first scene holds the platform manager, which makes the platform account and Facebook delegates.
		static readonly int platformManager = Shape("Scene0", go => Placeholders.Make<PlatformManager>("PlatformManager"));
		// A top tip shows its message in a text inside its mask.
		static readonly int topTip = Shape("UI/TopTip", go => Placeholders.Child(go.transform, "mask/Text", typeof(Text)));
	}
}
