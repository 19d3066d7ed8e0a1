/*
 * Picks a random sprite for a map image each time it is enabled. With more than three sprites it
 * also jitters the position and avoids repeating the last sprite name picked by any instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class RandomPart : MonoBehaviour
{
    public static string lastName = null;
    public Sprite[] parts;
    private Vector2 originalPosition;

    void Awake()
    {
        // Stored once, so every enable offsets from the same origin instead of drifting.
        originalPosition = (transform as RectTransform).anchoredPosition;
    }
	
	void OnEnable ()
    {
        if (parts == null || parts.Length == 0)
        {
            Debug.LogError("地图组件有误");
            return;
        }
        if (parts.Length <= 3)
        {
            Image img = GetComponent<Image>();
            img.sprite = parts[Random.Range(0, parts.Length)];
            img.SetNativeSize();
            img.enabled = true;
            return;
        }
        (transform as RectTransform).anchoredPosition = Random.insideUnitCircle * 50 + this.originalPosition;
        Image _img = GetComponent<Image>();
        int index;
        do
        {
            index = Random.Range(0, parts.Length);
        } while (parts[index].name.Equals(lastName));
        lastName = parts[index].name;
        _img.sprite = parts[index];
        _img.SetNativeSize();
    }
}
