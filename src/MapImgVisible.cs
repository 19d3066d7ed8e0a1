/*
 * Turns this object's Image on or off from a dictionary keyed by the serialized key; a key absent
 * from the dictionary hides the image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapImgVisible : MonoBehaviour
{
    [SerializeField]
    string key = null;
    Image img;

    void Start()
    {
        img = GetComponent<Image>();
    }

    /// <summary>
    /// img is fetched in Start, so this needs Start to have run first.
    /// </summary>
    void UpdateVisible(Dictionary<string, bool> dic)
    {
        bool visible;
        if (dic.TryGetValue(key, out visible))
        {
            img.enabled = visible;
        }
        else
        {
            img.enabled = false;
        }
    }
}
