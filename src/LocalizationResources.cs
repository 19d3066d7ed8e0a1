/*
 * Loads an asset from Resources at Localization/Assets/<folderName>/<assetName>, with the folder
 * passed per call and the name set in the inspector.
 */
using UnityEngine;

public class LocalizationResources : MonoBehaviour
{
    public string assetName;

    /// <summary>
    /// 获取资源
    /// </summary>
    public T GetAsset<T>(string folderName) where T : UnityEngine.Object
    {
        return Resources.Load<T>("Localization/Assets/" + folderName + "/" + assetName);
    }
}
