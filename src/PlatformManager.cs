/*
 * Once per app run, creates persistent GameObjects for the SDK delegates: the Ixnelix one outside
 * the editor only, and the Facebook one always. The static flag keeps later instances from
 * creating duplicates.
 */
using UnityEngine;

/// <summary>
/// Ixnelix manager
/// </summary>
public class PlatformManager : MonoBehaviour
{
    private void Awake()
    {
        if (!isInitialized)
        {
            isInitialized = true;

            GameObject go;
            if (!Utils.IsUnityEditor())
            {
                //IxneLix
                go = new GameObject(typeof(IxneLixDelegate).ToString());
                DontDestroyOnLoad(go);
                go.AddComponent<IxneLixDelegate>();
            }

            //Facebook
            go = new GameObject(typeof(FacebookDelegate).ToString());
            DontDestroyOnLoad(go);
            go.AddComponent<FacebookDelegate>();
        }
    }

    private static bool isInitialized = false;
}
