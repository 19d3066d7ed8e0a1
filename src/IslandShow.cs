/*
 * Shows an island image together with its miner animators. The Parse overloads set how many miners
 * are visible and whether they play the sleep state, and SetLineActive toggles the path objects.
 * JumpDown flies one miner from a world position into its slot along a parabola. It lifts the
 * miner out of its parent for the flight, then restores the parent, the first child and the
 * animator at the end.
 */
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using UnityEngine.UI;

public class IslandShow : MonoBehaviour {

    private Animator[] animKuanggong;
    public GameObject line;
    public GameObject part;
    public Image dao;

    void Awake()
    {
        // The array is gathered once in Awake, so a miner's index is its order among the child
        // Animators; IslandItem indexes it with level minus one.
        animKuanggong = GetComponentsInChildren<Animator>();
        dao = transform.Find("Image").GetComponent<Image>();
    }

    void OnEnable()
    {
        dao.SetNativeSize();
    }

    void OnDisable()
    {
        // The reparenting runs only when this component is disabled while its GameObject stays
        // active in the hierarchy. It moves every miner back under the island image.
        if(!gameObject.activeInHierarchy) return;
        for(int i=0;i<animKuanggong.Length;i++) {
            animKuanggong[i].transform.SetParent(dao.transform);
        }
    }

	public void Parse(int count, bool isSleep = false)
    {
        for(int i = 0; i < animKuanggong.Length; i++) {
            // A count of 2 shows miners 0 and 1 and hides the rest; a count larger than the array
            // shows them all, and 0 hides every miner.
            animKuanggong[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                animKuanggong[i].SetBool("isSleep", isSleep);
            }
        }
        dao.SetNativeSize();
	}

    public void Parse()
    {
        for (int i = 0; i < animKuanggong.Length; i++)
        {
            animKuanggong[i].gameObject.SetActive(false);
        }
        dao.SetNativeSize();
    }
    public void Parse(bool isSleep) {
        for (int i = 0; i < animKuanggong.Length; i++) {
            // Only miners that are currently visible are updated, so the count set earlier by
            // Parse(count) stays as it is.
            if(!animKuanggong[i].gameObject.activeInHierarchy) continue;
            animKuanggong[i].SetBool("isSleep", isSleep);
        }
        dao.SetNativeSize();
    }

    /// <summary>
    /// 是否显示路径
    /// </summary>
    /// <param name="isShow"></param>
    public void SetLineActive(bool isShow)
    {
        line.SetActive(isShow);
        part.SetActive(isShow);
    }

    /// <summary>
    /// 挖矿机跳下动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator JumpDown(int index,Vector3 startPos)
    {
        AudioPlayer.Play("BuyKG.mp3");
        Transform trans = animKuanggong[index].transform;
        Transform parent = trans.parent;

        // The miner is moved two levels up with its world position kept, so it can fly over the
        // island layout; the old parent is saved for the end.
        trans.SetParent(transform.parent.parent, true);
        animKuanggong[index].enabled = false;
        trans.GetChild(0).gameObject.SetActive(false);
        trans.gameObject.SetActive(true);
        Vector3 endPos = trans.localPosition;

        startPos = trans.parent.InverseTransformPoint(startPos);
        trans.localPosition = startPos;
        float start = Time.time;
        float Power = -2f / trans.parent.lossyScale.y;
        while (Time.time - start <= 10f) {
            // The curve y = P·t² − (P + s − e)·t + s gives the start height s at t = 0 and the end
            // height e at t = 1. For example, with P = −2 and s = e = 0, y = −2t² + 2t, which
            // peaks at 0.5 when t = 0.5. x and z are lerped over the same one second.
            float newY = Power * Mathf.Pow((Time.time - start), 2) - (Power + startPos.y - endPos.y) * (Time.time - start) + startPos.y;
            // The loop stops as soon as the curve passes below the end height, or after ten
            // seconds at most.
            if (newY < endPos.y)
            {
                break;
            }
            trans.localPosition = new Vector3(Mathf.Lerp(startPos.x, endPos.x, Time.time - start), newY, Mathf.Lerp(startPos.z, endPos.z, Time.time - start));
            yield return 0;
        }

        // The miner is snapped to its exact slot, because the last frame stops short of it or
        // slightly past it.
        trans.localPosition = endPos;
        UIMapStar.PlayStarEffect(trans.position);
        trans.SetParent(parent, true);
        trans.GetChild(0).gameObject.SetActive(true);
        animKuanggong[index].enabled = true;
    }

}
