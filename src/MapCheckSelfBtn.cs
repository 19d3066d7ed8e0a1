/*
 * Button placed on a map island that shows the map and raises ToSelfIsland with MapScroll's
 * 1-based check index when clicked. Show reparents it onto an island, zeroes its x and pops it in
 * by scaling from zero over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class MapCheckSelfBtn : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        UIMap.Show();
        EventCenter.Invoke("ToSelfIsland", MapScroll.checkIndex);
    }

    public void Show(Transform parent)
    {
        transform.SetParent(parent, false);
        Vector2 pos = (transform as RectTransform).anchoredPosition;
        pos.x = 0f;
        (transform as RectTransform).anchoredPosition = pos;
        Show();
    }

    void Show()
    {
        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        HOTween.To(transform, 0.3f, new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease(EaseType.EaseOutBack)
        );
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
