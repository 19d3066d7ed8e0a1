/*
 * Draws a ring of sparkling stars around the wheel while isBright is true. Awake builds 16 star
 * images as children, hidden and scaled to zero. Update then lights hidden stars at random, and
 * Shine grows each one to full size and shrinks it back before hiding it, so a star counts as
 * hidden again once its cycle ends. Setting isBright also tints the object's own image white or
 * grey.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class UIOnlineShine : MonoBehaviour
{
    [SerializeField]
    private Sprite star;
    RectTransform[] stars;

    /// <summary>
    /// Starts true without touching the image tint, which changes only through the setter.
    /// </summary>
    private bool bright = true;
    public bool isBright { get { return bright; } set { bright = value; GetComponent<Image>().color = bright ? Color.white : Color.gray; } }

    void Awake()
    {
        stars = new RectTransform[16];
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = new GameObject().AddComponent<RectTransform>();
            stars[i].SetParent(transform);
            Image image = stars[i].gameObject.AddComponent<Image>();
            image.sprite = star;
            image.SetNativeSize();
            // Stars sit 105 units from the centre, one every π/8 radians (22.5 degrees), so star 4
            // lands at (0, 105).
            stars[i].anchoredPosition = new Vector2(Mathf.Cos(i * Mathf.PI / 8), Mathf.Sin(i * Mathf.PI / 8)) * 105f;
            image.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each enable clears any stars left lit.
    /// </summary>
    void OnEnable()
    {
        HideAll();
    }

    void HideAll()
    {
        foreach (var item in stars)
        {
            item.localScale = Vector3.zero;
            item.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Lights one hidden star every 15 frames; each star's cycle lasts 1.6 seconds, and the
        // search runs only while a hidden one remains.
        if (isBright && Time.frameCount % 15 == 0 && HasHiddenStar())
        {
            int index;
            // The random retry loop ends because HasHiddenStar has just found at least one
            // inactive star.
            do
            {
                index = Random.Range(0, stars.Length);
            }
            while (stars[index].gameObject.activeInHierarchy == true);
            Shine(stars[index]);
        }
    }

    private bool HasHiddenStar()
    {
        foreach (var item in stars)
        {
            if (!item.gameObject.activeInHierarchy)
                return true;
        }
        return false;
    }

    void Shine(RectTransform rect)
    {
        rect.localScale = Vector3.zero;
        // Adds a random turn to the star's current rotation so each appearance is angled
        // differently.
        rect.eulerAngles = rect.eulerAngles + Vector3.forward * Random.value * 360;
        rect.gameObject.SetActive(true);
        HOTween.To(rect, 0.8f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear).OnComplete(() =>
        {
            HOTween.To(rect, 0.8f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.Linear).OnComplete(() => rect.gameObject.SetActive(false)));
        }));
    }
}
