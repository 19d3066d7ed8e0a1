/*
 * Sets a width or height per language when the component starts. languages and values are parallel
 * arrays, and the value for Language.CurrentLanguage goes into a LayoutElement's preferred size or
 * into the RectTransform's sizeDelta. The authored size is captured first and used for unlisted
 * languages and NaN entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationFloat : MonoBehaviour
{
    public enum Type
    {
        SizeDeltaX = 101,
        SizeDeltaY = 102,
    }

    public string[] languages;
    public float[] values;
    public Type type = Type.SizeDeltaX;
    public bool layoutElement;

    /// <summary>
    /// NaN until Start runs; defaltValue treats NaN as not yet captured.
    /// </summary>
    float mDefaultValue = float.NaN;

    void Start()
    {
        // Read before any write below, so it holds the authored size, not a localized one.
        mDefaultValue = GetDefaultValueInternal();

        if (layoutElement)
        {
            // Reuses an existing LayoutElement or adds one; only the preferred size on the chosen
            // axis changes.
            var layoutElement = GetComponent<LayoutElement>();
            if (layoutElement == null)
            {
                layoutElement = gameObject.AddComponent<LayoutElement>();
            }

            switch (type)
            {
                case Type.SizeDeltaX:
                    layoutElement.preferredWidth = GetValue();
                    break;
                case Type.SizeDeltaY:
                    layoutElement.preferredHeight = GetValue();
                    break;
            }
        }
        else
        {
            // Without a RectTransform nothing is written.
            var rectTransform = transform as RectTransform;
            if (rectTransform != null)
            {
                switch (type)
                {
                    case Type.SizeDeltaX:
                        rectTransform.sizeDelta = new Vector2(GetValue(), rectTransform.sizeDelta.y);
                        break;
                    case Type.SizeDeltaY:
                        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, GetValue());
                        break;
                }
            }
        }
    }

    public float GetValue()
    {
        int index = Array.IndexOf(languages, Language.CurrentLanguage);
        // Example: languages {English, German} with values {120, NaN} gives 120 for English and
        // the captured default for German or any unlisted language.
        return index < 0 || float.IsNaN(values[index]) ? defaltValue : values[index];
    }

    public float defaltValue
    {
        get
        {
            // Outside play mode, or before Start, the live sizeDelta is read on each access.
            return float.IsNaN(mDefaultValue) || !Application.isPlaying ? GetDefaultValueInternal() : mDefaultValue;
        }
    }

    float GetDefaultValueInternal()
    {
        var rectTransform = transform as RectTransform;

        // Stays 0 when the transform is not a RectTransform.
        float defaultValue = 0;
        if (rectTransform != null)
        {
            switch (type)
            {
                case Type.SizeDeltaX:
                    defaultValue = rectTransform.sizeDelta.x;
                    break;
                case Type.SizeDeltaY:
                    defaultValue = rectTransform.sizeDelta.y;
                    break;
            }
        }

        return defaultValue;
    }
}
