/*
 * Returns the sprite at the index of Language.CurrentLanguage in the parallel languages array, or
 * null when that language is not listed.
 */
using System;
using UnityEngine;

public class LocalizationSprite : MonoBehaviour
{
    public string[] languages;
    public Sprite[] sprites;

    public Sprite GetSprite()
    {
        int index = Array.IndexOf(languages, Language.CurrentLanguage);

        if (index >= 0)
        {
            return sprites[index];
        }

        return null;
    }
}
