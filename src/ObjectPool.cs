/*
 * Pools instances of one prefab under a shared host object. Idle instances sit inactive in a list
 * under a per-pool child. Retrive takes from the front of that list or instantiates a new one. A
 * pool runs in one of two recycle modes. A manual pool returns objects one by one, directly or
 * once they deactivate. An auto-recycle pool tracks every retrieved object and returns them all at
 * once. The list never grows past size; extra recycled objects are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class ObjectPool
{
    /// <summary>
    /// Static hosts shared by every pool: one is scene-bound, and one survives scene loads. Each is
    /// recreated lazily if Unity has destroyed it.
    /// </summary>
    private static CoroutineBehaviour mPoolInstance;
    private static CoroutineBehaviour mUndestoryPoolInstance;

    public CoroutineBehaviour poolInstance
    {
        get
        {
            if (donotDestoryOnLoad)
            {
                if (mUndestoryPoolInstance == null)
                {
                    GameObject go = new GameObject("UndestoryObjectPool");
                    GameObject.DontDestroyOnLoad(go);
                    mUndestoryPoolInstance = go.AddComponent<CoroutineBehaviour>();
                }
                return mUndestoryPoolInstance;
            }
            else
            {
                if (mPoolInstance == null)
                {
                    GameObject go = new GameObject("ObjectPool");
                    mPoolInstance = go.AddComponent<CoroutineBehaviour>();
                }
                return mPoolInstance;
            }
        }
    }

    public UnityAction<GameObject> OnRetrive;
    public UnityAction<GameObject> OnRecycle;

    public GameObject pool;
    private List<GameObject> list;
    private List<GameObject> usingList;
    private GameObject prefab;
    private int size;
    private int instantiatedCount;
    private bool autoRecycle;

    private bool donotDestoryOnLoad;

    public ObjectPool(GameObject prefab, int size, bool autoRecycle) : this(prefab, size, autoRecycle, 0) { }

    public ObjectPool(GameObject prefab, int size, bool autoRecycle, int initCount) : this(prefab, size, autoRecycle, initCount, false) { }

    public ObjectPool(GameObject prefab, int size, bool autoRecycle, int initCount, bool donotDestoryOnLoad)
    {
        list = new List<GameObject>();
        this.prefab = prefab;
        this.size = size;
        this.autoRecycle = autoRecycle;
        // Must be set before poolInstance is first read below, since it picks which host the
        // pool's child is parented to.
        this.donotDestoryOnLoad = donotDestoryOnLoad;


        pool = new GameObject(prefab.name);
        pool.transform.SetParent(poolInstance.transform, false);

        if (autoRecycle)
        {
            usingList = new List<GameObject>();
        }
        if (initCount > 0)
        {
            poolInstance.StartCoroutine(Instantiate(initCount));
        }
    }

    /// <summary>
    /// Prewarms one instance per frame until count or size is reached. instantiatedCount also
    /// counts objects created by Retrive, so earlier retrievals shorten the prewarm. With size 5
    /// and initCount 3, three objects appear over three frames.
    /// </summary>
    public IEnumerator Instantiate(int count)
    {
        while (true)
        {
            if (instantiatedCount >= count || instantiatedCount >= size)
            {
                break;
            }
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.SetActive(false);
            go.transform.SetParent(pool.transform, false);
            list.Add(go);
            instantiatedCount++;
            yield return 0;
        }
    }

    public GameObject Retrive()
    {
        bool isInstantiated = false;
        return Retrive(out isInstantiated);
    }

    public GameObject Retrive(out bool isInstantiate)
    {
        GameObject retGo = null;
        if (list.Count > 0)
        {
            retGo = list[0];
            // Unity reports destroyed objects as null. Such entries are dropped and the next one
            // is tried.
            if (retGo == null)
            {
                list.RemoveAt(0);
                return Retrive(out isInstantiate);
            }
            else
            {
                retGo.SetActive(true);
                list.RemoveAt(0);
                isInstantiate = false;
            }
        }
        else
        {
            instantiatedCount++;
            // A fresh instance is left active and unparented from the pool, unlike prewarmed ones.
            retGo = GameObject.Instantiate(prefab) as GameObject;
            isInstantiate = true;
        }
        if (OnRetrive != null)
        {
            OnRetrive(retGo);
        }
        if (autoRecycle)
        {
            // Auto-recycle pools remember every handed-out object so that Recycle() can return
            // them together.
            usingList.Add(retGo);
        }
        return retGo;
    }

    /// <summary>
    /// Manual pools only. On an auto-recycle pool this call just logs an error.
    /// </summary>
    public void Recycle(GameObject go)
    {
        if (autoRecycle)
        {
            Debug.LogError("This pool is Auto Recycle. Call ObjectPool.Recycle().");
        }
        else
        {
            RecycleInternal(go);
        }
    }

    public void Recycle()
    {
        if (autoRecycle)
        {
            foreach (GameObject go in usingList)
            {
                RecycleInternal(go);
            }
            usingList.Clear();
        }
        else
        {
            Debug.LogError("This pool is't Auto Recycle. Call ObjectPool.Recycle(GameObject).");
        }
    }

    public void RecycleOnDeactive(GameObject go)
    {
        if (autoRecycle)
        {
            Debug.LogError("This pool is Auto Recycle. Call ObjectPool.Recycle().");
        }
        else
        {
            poolInstance.StartCoroutine(WaitForDeactive(go));
        }
    }

    /// <summary>
    /// Polls once per frame until the object is deactivated or destroyed. A destroyed object is
    /// then ignored by RecycleInternal.
    /// </summary>
    IEnumerator WaitForDeactive(GameObject go)
    {
        do
        {
            yield return 0;
        }
        while (go != null && go.activeSelf);

        RecycleInternal(go);
    }

    private void RecycleInternal(GameObject go)
    {
        if (pool == null || go == null)
        {
            return;
        }
        if (OnRecycle != null)
        {
            // OnRecycle runs before the capacity check, so it also sees objects about to be
            // destroyed.
            OnRecycle(go);
        }
        // With size 2 and two idle objects already stored, a third recycled object is destroyed
        // rather than kept.
        if (list.Count >= size)
        {
            GameObject.Destroy(go);
        }
        else
        {
            if (go != null)
            {
                go.SetActive(false);
                go.transform.SetParent(pool.transform, false);
                list.Add(go);
            }
        }
    }
}
