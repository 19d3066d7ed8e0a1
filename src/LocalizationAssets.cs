/*
 * Returns the object at the index of Language.CurrentLanguage in the parallel languages array, or
 * null when that language is not listed or the object is not a T.
 */
using System;
using UnityEngine;

public class LocalizationAssets : MonoBehaviour
{
    public string[] languages;
    public UnityEngine.Object[] objects;

    public T GetAsset<T>() where T : UnityEngine.Object
    {
        int index = Array.IndexOf(languages, Language.CurrentLanguage);

        if (index >= 0)
        {
            return objects[index] as T;
        }

        return null;
    }
}
