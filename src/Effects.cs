/*
 * Loads the island effect prefabs from Resources one after another inside a coroutine. Five of
 * them are wrapped in object pools, and three are created once as inactive instances under a
 * container object that survives scene loads. Each static field stays null until the coroutine
 * reaches its step, so callers must let Initialize finish before using any of them. The container
 * doubles as a guard that stops a second run.
 */
using System.Collections;
using UnityEngine;

public class Effects
{
    /// <summary>
    /// Parent of the single-instance effects; it is set early in Initialize and never cleared,
    /// which marks that loading has started.
    /// </summary>
    private static Transform container;

    public static ObjectPool buildingDamagePool;

    public static ObjectPool buildingBombPool;

    public static ObjectPool defendBombPool;

    public static ObjectPool fireworksPool;

    public static ObjectPool buttonDisappearPool;

    public static GameObject splash;

    public static GameObject coinEffect;

    public static GameObject buildingLevelUp;

    public static IEnumerator Initialize ()
    {
        // A non-null container means an earlier call has already started, so later calls end at
        // once, even while that first call is still loading.
        if (container != null) {
            yield break;
        }

        GameObject go = new GameObject(typeof(Effects).ToString());
        // Keeps the container and its child effects alive across scene changes.
        Object.DontDestroyOnLoad(go);
        container = go.transform;

        // Waits one frame before the first load begins.
        yield return 0;

        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Island/BuildingDamage");
        // Yielding the ResourceRequest resumes the coroutine only once the asset has loaded, so
        // the prefab on the next line is ready to read.
        yield return request;
        GameObject prefab = request.asset as GameObject;
        buildingDamagePool = new ObjectPool(prefab, 10, false, 5, true);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/BuildingBomb");
        yield return request;
        prefab = request.asset as GameObject;
        buildingBombPool = new ObjectPool(prefab, 1, false, 1, true);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/DefendBomb");
        yield return request;
        prefab = request.asset as GameObject;
        defendBombPool = new ObjectPool(prefab, 1, false, 1, true);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/FireWorks");
        yield return request;
        prefab = request.asset as GameObject;
        fireworksPool = new ObjectPool(prefab, 8, false, 4, true);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/IslandButtonDisappear");
        yield return request;
        prefab = request.asset as GameObject;
        buttonDisappearPool = new ObjectPool(prefab, 1, false, 1, true);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/BuildingLevelUp");
        yield return request;
        prefab = request.asset as GameObject;
        // A single shared instance rather than a pool; it stays inactive under the container until
        // a caller enables it.
        buildingLevelUp = Object.Instantiate(prefab) as GameObject;
        buildingLevelUp.transform.SetParent(container, false);
        buildingLevelUp.SetActive(false);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/Splash");
        yield return request;
        prefab = request.asset as GameObject;
        splash = Object.Instantiate(prefab) as GameObject;
        splash.transform.SetParent(container, false);
        splash.SetActive(false);

        request = Resources.LoadAsync<GameObject>("Prefabs/Island/CoinEffect");
        yield return request;
        prefab = request.asset as GameObject;
        coinEffect = Object.Instantiate(prefab) as GameObject;
        coinEffect.transform.SetParent(container, false);
        coinEffect.SetActive(false);
    }
}
