/*
 * Holds the shared bad-guys list, created on first access as its own GameObject, along with two
 * flags: needRefresh marks stale data and requesting marks a fetch in progress. ReqeustData fills
 * datas from the server, and readers wait while requesting is true.
 */
using UnityEngine;
using System.Collections;

public class BadGuysModel : MonoBehaviour
{
    private static BadGuysModel mInstance;
    public static BadGuysModel Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject(typeof(BadGuysModel).Name);
                mInstance = go.AddComponent<BadGuysModel>();
            }
            return mInstance;
        }
    }

    public bool requesting;
    public AttackTargetData[] datas;

    private float refreshTime;

    void Start()
    {
        StartCoroutine(CheckRefreshTime());
    }

    /// <summary>
    /// Every 30 seconds, marks the data stale once more than 5 minutes have passed since the last
    /// successful load.
    /// </summary>
    IEnumerator CheckRefreshTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(30.0f);
            if (!needRefresh && Time.time - refreshTime > 5 * 60.0f)
            {
                needRefresh = true;
            }
        }
    }

    /// <summary>
    /// Starts true, so the first ReqeustData call always fetches.
    /// </summary>
    public bool needRefresh = true;
    public IEnumerator ReqeustData()
    {
        // Skips the fetch when the data is fresh or a fetch is already running.
        if (!needRefresh || requesting)
        {
            yield break;
        }

        requesting = true;
        // Cleared first so that readers see no list until the response arrives.
        datas = null;

        HTTPOperation operation = HTTP.Submit("tongji/list/");
        yield return StartCoroutine(operation);

        LitJson.JsonData json = operation.GetJsonData();
        if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
        {
            json = JsonUtils.GetJson(JsonUtils.GetJson(JsonUtils.GetJson(json, "data"), "list"), "total");
            // A missing or non-array "total" gives an empty list, and the request still counts as
            // successful.
            int count = json != null && json.IsArray ? json.Count : 0;
            datas = new AttackTargetData[count];
            for (int i = 0; i < count; i++)
            {
                datas[i] = new AttackTargetData();
                datas[i].ParseFromBadGuys(json[i]);
                datas[i].type = AttackTargetType.BadGuys;
            }
            // Only a success clears needRefresh; on failure datas stays null and the next call
            // tries again.
            needRefresh = false;
            refreshTime = Time.time;
        }

        requesting = false;
    }
}
