/*
 * UI helpers. SetAlpha changes opacity on a graphic or shadow. RoundTexture cuts a square texture
 * to a mask shape. WorldSpaceUIToScreen maps a RectTransform to a screen-space rectangle through
 * the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUtils {

    /// <summary>
    /// Color is a struct, so it is copied, changed and assigned back; changing graphic.color.a
    /// directly would not compile.
    /// </summary>
    public static void SetAlpha(Graphic graphic, float alpha)
	{
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	public static void SetAlpha(Shadow shadow, float alpha)
	{
		Color color = shadow.effectColor;
		color.a = alpha;
		shadow.effectColor = color;
	}

    /// <summary>
    /// Cached after the first 100-pixel request, so Resources.Load runs at most once while the
    /// field stays set.
    /// </summary>
    private static Texture2D mask_100;

    /// <summary>
    /// Returns a new texture and leaves the input untouched. Only width 100 is supported, and width
    /// is used as both dimensions; any other width logs a warning and returns null. Both the input
    /// and the mask must be readable for GetPixels32.
    /// </summary>
    public static Texture2D RoundTexture(Texture2D texture)
    {
        if(null == texture)
        {
            return null;
        }
        Debug.Log("RoundImage :"+texture.name);
        int size = texture.width;
        Texture2D mask = null;
        switch(size)
        {
        case 100:
            if(null == mask_100)
            {
                mask_100 = Resources.Load<Texture2D>("Textures/Mask_100");
            }
            mask = mask_100;
            break;
        default:
            Debug.LogWarning("No mask with size of " + size);
            return null;
        }

        Color32[] maskPixels = mask.GetPixels32();
        Color32[] texPixels = texture.GetPixels32();
        Color32 transp = new Color32(0, 0, 0, 0);
        
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                // Row-major index, so x = 3, y = 2 gives 3 + 2 * 100 = 203.
                int i = x + y * size;
                if (maskPixels[i].a == 0)
                {
                    texPixels[i] = transp;
                }
                else
                {
                    // Replaces the pixel's alpha with the mask's alpha rather than multiplying the
                    // two, so the mask's edge softness decides the final opacity.
                    texPixels[i].a = maskPixels[i].a;
                }
            }
        }

        Texture2D result = new Texture2D(size, size);
        result.SetPixels32(texPixels);
        result.Apply();

        return result;
    }

    /// <summary>
    /// Takes two opposite corners of the local rect, moves them to world space and then projects
    /// them with Camera.main, which must exist.
    /// </summary>
    public static Rect WorldSpaceUIToScreen(RectTransform source)
    {
        Rect screenUISpace = new Rect();
        Vector3 worldPointMin = new Vector3(source.rect.xMin, source.rect.yMin, 0);
        Vector3 worldPointMax = new Vector3(source.rect.xMax, source.rect.yMax, 0);

        Vector3 worldPointInCanvasScreenSpaceMin = Camera.main.WorldToScreenPoint(source.TransformPoint(worldPointMin));
        Vector3 worldPointInCanvasScreenSpaceMax = Camera.main.WorldToScreenPoint(source.TransformPoint(worldPointMax));

        // Min and max are taken because rotation or negative scale can swap which projected corner
        // lies left of or below the other.
        screenUISpace.xMin = Mathf.Min(worldPointInCanvasScreenSpaceMin.x, worldPointInCanvasScreenSpaceMax.x);
        screenUISpace.xMax = Mathf.Max(worldPointInCanvasScreenSpaceMin.x, worldPointInCanvasScreenSpaceMax.x);

        screenUISpace.yMin = Mathf.Min(worldPointInCanvasScreenSpaceMin.y, worldPointInCanvasScreenSpaceMax.y);
        screenUISpace.yMax = Mathf.Max(worldPointInCanvasScreenSpaceMin.y, worldPointInCanvasScreenSpaceMax.y);

        return screenUISpace;
    }
}
