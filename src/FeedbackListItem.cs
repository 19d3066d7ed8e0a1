/*
 * Holds a small key-value store read from a client config file, plus the chat bubble used in the
 * feedback list. The bubble's message setter sizes its text between a minimum and the text's
 * original width. It then grows the background by a fixed padding and reports the resulting height
 * to the layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

#region ClientStorage
public class ClientStorage {

	private Dictionary<string, string> dictionary;
	private string ConfigFile = "client.cfg";

	/// <summary>
	/// Reads client.cfg from the data directory once, at construction. With no file present, every
	/// Get returns null.
	/// </summary>
	public ClientStorage() {
		dictionary = new Dictionary<string, string>();
		if (System.IO.File.Exists(Env.dataPath + ConfigFile)) {
			TextParser.Parse(System.IO.File.ReadAllText(Env.dataPath + ConfigFile), ref dictionary, false);
		}
	}

	public string Get(string key) {
		return dictionary.ContainsKey(key) ? dictionary[key] : null;
	}

	public bool Set() {
		return true;
	}
}
#endregion

public class FeedbackListItem : MonoBehaviour {

    /// <summary>
    /// Padding between background and text, measured from the first item that gets a message and
    /// shared by all items. Zero means it has not been measured yet.
    /// </summary>
    private static Vector2 backgroundDeltaSize = Vector2.zero;
    private static Vector2 backgroundMin = new Vector2(120, 70);
    private static Vector2 textMin, textMax;

    public Text text;
	public RectTransform background;
	[HideInInspector]
	public int feedbackType;

    private LayoutElement layout;

    void Awake() {
        layout = GetComponent<LayoutElement>();
    }

    public string message
    {
        get
        {
            return text.text;
        }
        set
        {
            if (backgroundDeltaSize == Vector2.zero)
            {
                backgroundDeltaSize = background.sizeDelta - text.rectTransform.sizeDelta;
                textMin = backgroundMin - backgroundDeltaSize;
                // The initial width of the text rectangle becomes the maximum line width, while
                // the height is effectively unbounded.
                textMax = new Vector2(text.rectTransform.rect.width, int.MaxValue);
            }
            // Setting the same text again skips the resize.
            if (text.text == value)
            {
                return;
            }
            text.text = value;
            float width = text.preferredWidth;

            // Example: if the measured padding were 40x20, textMin would be 80x50 (from 120x70). A
            // 30-wide message is then widened to 80 and centered, while one wider than the maximum
            // is capped and left-aligned.
            float preferredWidth = Mathf.Clamp(width, textMin.x, textMax.x);
            Vector2 sizeDelta = new Vector2(preferredWidth, textMin.y);
            // The width is fixed first so that preferredHeight is measured for the text wrapped at
            // that width.
            text.rectTransform.sizeDelta = sizeDelta;

            sizeDelta.y = Mathf.Clamp(text.preferredHeight, textMin.y, textMax.y);
            background.sizeDelta = sizeDelta + backgroundDeltaSize;

            layout.preferredHeight = background.sizeDelta.y;

            text.alignment = width > textMax.x ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
        }
    }

}

public class FeedbackType {
	public const int User = 0;
	public const int Admin = 1;
}
