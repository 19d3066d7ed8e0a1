/*
 * On Awake, copies the preferred size of the Image on the parent's second child into this
 * LayoutElement.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivityBlock : MonoBehaviour
{

    void Awake()
    {
        LayoutElement le = GetComponent<LayoutElement>();
		Image img = transform.parent.GetChild(1).GetComponent<Image>();
        le.preferredHeight = img.preferredHeight;
        le.preferredWidth = img.preferredWidth;
    }
}
