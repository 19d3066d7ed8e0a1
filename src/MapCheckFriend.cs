/*
 * Shows the friend heads attached to one map island. Show parses a JSON array into per-friend
 * tables, pops the panel in by scaling, and a coroutine loads the head prefab pool once before
 * placing the first friend's head. When there is more than one friend, the Spread button fans
 * every head out in a row. PackUp slides them back, recycles the pool and rebuilds the collapsed
 * layout of button plus first head. Child order matters here: the Spread button must be the last
 * child, because moveHeads and PackUp tween every child except the last.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using LitJson;

public class MapCheckFriend : MonoBehaviour
{
    /// <summary>
    /// One table per friend with "uid" and "fbpic" keys, filled by Parse; index 0 is the head shown
    /// while collapsed, and the rest appear only when spread.
    /// </summary>
    Hashtable[] friends;
    /// <summary>
    /// Spread button position while collapsed; collapsed heads sit at headPos, 90 units to its
    /// left.
    /// </summary>
    Vector2 spreadPos = Vector2.right * 35f;
    Vector2 headPos = Vector2.left * 55f;
    Button spread;
    ObjectPool headPool;
    /// <summary>
    /// Horizontal distance between neighbouring heads once fanned out.
    /// </summary>
    float gap = 120f;
    float duration = 0.3f;

    void Awake()
    {
        spread = transform.FindChild("Spread").GetComponent<Button>();
        spread.onClick.AddListener(OnSpread);
    }

    /// <summary>
    /// The button is hidden and moved to the last child before heads are created, since moveHeads
    /// treats every child but the last as a head.
    /// </summary>
    void OnSpread()
    {
        spread.gameObject.SetActive(false);
        spread.transform.SetAsLastSibling();
        createHeads();
        moveHeads();
    }

    void createHeads()
    {
        // Starts at 1 because friends[0] already has a head from Show1st; new heads go to the
        // front so the Spread button stays last.
        for (int i = 1; i < friends.Length; i++)
        {
            GameObject go = headPool.Retrive();
            go.transform.SetParent(transform, false);
            go.transform.SetAsFirstSibling();
            go.GetComponent<RectTransform>().anchoredPosition = headPos;
            go.BroadcastMessage("updateData", friends[i]);
        }
    }

    void moveHeads()
    {
        int count = transform.childCount;
        // count includes the Spread button, so there are count - 1 heads centred on 0. E.g. 3
        // friends give count 4 and start x = 120, so heads land at 120, 0 and -120.
        Vector2 start = Vector2.right * (count - 2) * gap / 2;
        for (int i = 0; i < count - 1; i++)
        {
            HOTween.To(transform.GetChild(i), duration,
                new TweenParms().Prop("anchoredPosition", start + i * gap * Vector2.left));
        }
        AudioPlayer.Play("ClickList.mp3");
    }

    /// <summary>
    /// Returns without showing anything unless the JSON is an array. Otherwise it reparents under
    /// the island, zeroes x, scales from 0 to 1 with an overshoot, and rebuilds the friend list
    /// before the coroutine places heads.
    /// </summary>
    public void Show(Transform parent, JsonData json)
    {
        if (!json.IsArray)
        {
            return;
        }
        gameObject.SetActive(true);
        transform.SetParent(parent, false);
        transform.localScale = Vector3.zero;
        HOTween.To(transform, duration, new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease(EaseType.EaseOutBack)
        );
        RectTransform rt = transform as RectTransform;
        rt.anchoredPosition = new Vector2(0f, rt.anchoredPosition.y);
        Parse(json);
        StartCoroutine(Show());
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// With no friends the panel closes. With one friend, or while the Spread button is visible,
    /// nothing is fanned out, so it ends. Otherwise heads slide back to headPos, and after the
    /// tween duration the pool is recycled and the button and first head are rebuilt.
    /// </summary>
    public IEnumerator PackUp()
    {
        if (friends == null || friends.Length < 1)
        {
            Close();
            yield break;
        }
        if (friends.Length == 1 || spread.gameObject.activeSelf)
        {
            yield break;
        }

        int count = transform.childCount;
        for (int i = 0; i < count - 1; i++)
        {
            HOTween.To(transform.GetChild(i), duration,
                new TweenParms().Prop("anchoredPosition", headPos));
        }
        AudioPlayer.Play("ClickList.mp3");
        yield return new WaitForSeconds(duration);

        if (headPool != null)
        {
            headPool.Recycle();
        }
        ShowSpread();
        Show1st();
    }

    void Parse(JsonData json)
    {
        // A missing uid falls back to 0 and a missing fbpic to an empty string.
        JsonData[] datas = JsonUtils.ToArray(json);
        friends = new Hashtable[datas.Length];
        for (int i = 0; i < friends.Length; i++)
        {
            friends[i] = new Hashtable();
            friends[i].Add("uid", JsonUtils.GetInt(datas[i], "uid", 0));
            friends[i].Add("fbpic", JsonUtils.GetString(datas[i], "fbpic", string.Empty));
        }
    }

    /// <summary>
    /// The loop only repeats while the pool is still null, so the prefab loads on the first Show
    /// only. With one friend the button is hidden and the single head is centred; with none, only
    /// the scaled panel shows.
    /// </summary>
    IEnumerator Show()
    {
        while (headPool == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Map/MapHead");
            yield return request;
            headPool = new ObjectPool(request.asset as GameObject, 5, true, 3);
        }

        headPool.Recycle();
        if (friends.Length > 1)
        {
            ShowSpread();
        }
        else
        {
            spread.gameObject.SetActive(false);
        }
        if (friends.Length > 0)
        {
            Show1st();
        }
    }

    void Show1st()
    {
        GameObject go = headPool.Retrive();
        go.transform.SetParent(transform, false);
        // The first head sits beside the Spread button when it is visible, otherwise at the
        // centre.
        go.GetComponent<RectTransform>().anchoredPosition = spread.gameObject.activeInHierarchy ? headPos : Vector2.zero;
        go.BroadcastMessage("updateData", friends[0]);
    }

    void ShowSpread()
    {
        spread.gameObject.SetActive(true);
        (spread.transform as RectTransform).anchoredPosition = spreadPos;
    }
}
