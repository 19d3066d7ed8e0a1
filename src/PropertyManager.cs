/*
 * Applies a bundle of UI settings to its own GameObject, reading the sub-table stored under the
 * key in attr from the given Hashtable. Each recognized key sets one property of the GameObject,
 * its Image or its RectTransform, and absent keys leave that property unchanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PropertyManager : MonoBehaviour
{
    /// <summary>
    /// Key of the sub-table this component reads, so components with different attr values can
    /// share one Hashtable.
    /// </summary>
    public string attr;

    void UpdateItemProperty(Hashtable ht)
    {
        // Does nothing when the table is null or lacks attr; the value stored under attr must
        // itself be a Hashtable.
        if (ht != null && ht.ContainsKey(attr))
        {
            // Components are fetched only when a key needs them, then reused by later keys in the
            // same call.
            Image img = null;
            RectTransform rt = null;
            Hashtable item = (Hashtable)ht[attr];
            if (item.ContainsKey("display"))
            {
                gameObject.SetActive((bool)item["display"]);
            }
            if (item.ContainsKey("imgEnabled"))
            {
                if (img == null)
                {
                    img = gameObject.GetComponent<Image>();
                }
                img.enabled = (bool)item["imgEnabled"];
            }
            if (item.ContainsKey("Image"))
            {
                if (img == null)
                {
                    img = gameObject.GetComponent<Image>();
                }
                img.sprite = (Sprite)item["Image"];
            }
            if (item.ContainsKey("anchoredPostion"))
            {
                if (rt == null)
                {
                    rt = transform.GetComponent<RectTransform>();
                }
                rt.anchoredPosition = (Vector2)item["anchoredPostion"];

            }
            // Runs after anchoredPostion, so this value wins when both keys exist; the Vector3
            // becomes a Vector2 and its z is dropped.
            if (item.ContainsKey("position"))
            {
                if (rt == null)
                {
                    rt = transform.GetComponent<RectTransform>();
                }
                rt.anchoredPosition = (Vector3)item["position"];

            }
            if (item.ContainsKey("sizeDelta"))
            {
                if (rt == null)
                {
                    rt = transform.GetComponent<RectTransform>();
                }
                rt.sizeDelta = (Vector2)item["sizeDelta"];
            }
            if (item.ContainsKey("localScale"))
            {
                if (rt == null)
                {
                    rt = transform.GetComponent<RectTransform>();
                }
                rt.localScale = (Vector3)item["localScale"];
            }
        }
    }
}
