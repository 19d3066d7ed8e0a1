/*
 * Turns a square sprite into a masked one by copying a mask texture's alpha into its pixels and
 * building a new Sprite for the Image. Start applies this to the Image's current sprite.
 * SetTexture can also be called with other textures, but only 100-pixel textures have a mask.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 使一个矩形的Sprite或Texture转变为一个圆或椭圆的Sprite。
/// </summary>
public class RoundImage : MonoBehaviour {

    /// <summary>
    /// Loaded from Resources on first use and shared by all instances.
    /// </summary>
    static Texture2D mask_100;

    Image image;

	// Use this for initialization
	void Start () {
        image = GetComponent<Image>();
        if(image == null)
        {
            Debug.Log("There is no Image component on this GameObject.");
            return;
        }
        if (image.sprite != null)
        {
            SetTexture(image.sprite.texture);
        }
    }
	
    /// <summary>
    /// 设置Texture为圆Sprite
    /// </summary>
    /// <param name="texture">需要被圆化的Sprite</param>
    /// <returns>如果执行成功返回true</returns>
    public bool SetTexture(Texture2D texture)
    {
        if (texture == null) return false;
        // A non-square texture logs a warning and is rejected; the size is taken from the width.
        if (texture.width != texture.height)
        {
            Debug.LogWarning("Texture width and height must be equal.");
            return false;
        }
        int size = texture.width;
        Texture2D mask;
        switch (size)
        {
            case 100:
                if (mask_100 == null)
                {
                    mask_100 = Resources.Load<Texture2D>("Textures/Mask_100");
                }
                mask = mask_100;
                break;
            default:
                Debug.LogWarning("No mask with size of " + size);
                return false;
        }
        // GetPixels32 requires both textures to be readable.
        Color32[] maskColors = mask.GetPixels32();
        Color32[] originColors = texture.GetPixels32();
        Color32 empty = new Color32(0, 0, 0, 0);
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                // Pixel arrays run in rows from the bottom, so i is the column and j the row.
                int index = i + j * size;
                // A fully transparent mask pixel clears the pixel. Otherwise the colour is kept
                // and the mask alpha replaces its own, so (200,50,50,255) under alpha 128 becomes
                // (200,50,50,128).
                if (maskColors[index].a == 0)
                {
                    originColors[index] = empty;
                }
                else
                {
                    originColors[index].a = maskColors[index].a;
                }
            }
        }
        Texture2D newTexture = new Texture2D(size, size);
        newTexture.SetPixels32(originColors);
        newTexture.Apply();
        // Vector2.zero puts the sprite's pivot at its bottom-left corner.
        Sprite newSprite = Sprite.Create(newTexture, new Rect(0, 0, size, size), Vector2.zero);
        image.sprite = newSprite;

        return true;
    }
}
