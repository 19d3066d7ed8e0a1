/*
 * On Start, replaces the attached Image's sprite with a copy of its texture in which pixels
 * outside the inscribed circle are fully transparent. It can also fade alpha across an edge band
 * alphPixcel pixels wide. Non-square textures are returned as they are. The new sprite spans the
 * whole texture and has a centered pivot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ImageMask : MonoBehaviour {
    /// <summary>
    /// Width in pixels of the fading band just inside the circle's edge; zero or less gives a hard
    /// edge.
    /// </summary>
    public int alphPixcel = 0;

    void Start () {
        Image img = this.gameObject.GetComponent<Image>();
        if(img != null)
        {
            Texture2D _texture = RoundImage(img.sprite.texture);
            img.sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
        }
    }
	
	void Update () {
	
	}

    Texture2D RoundImage(Texture2D sourceTexture)
    {
        long start = DateTime.Now.Ticks;

        if (sourceTexture.height != sourceTexture.width)
        {
            return sourceTexture;
        }
        int targetSize = sourceTexture.width ;
        // Radius and center coordinate; for odd widths integer division rounds down, e.g. width
        // 101 gives 50.
        int halfR = sourceTexture.width / 2 ;
        int pixelLen = sourceTexture.width * sourceTexture.height;
        Color32[] cs = sourceTexture.GetPixels32();
        int pixelX = 0;
        int pixelY = 0;
        float distance = 0;
        float dValue = 0;
        for (int i = 0; i < pixelLen; i++)
        {
            pixelX = i % targetSize;
            pixelY = Mathf.FloorToInt(i / targetSize);
            distance = Mathf.Sqrt((Mathf.Pow((pixelX - halfR), 2) + Mathf.Pow((pixelY - halfR), 2)));

            // Example with width 100 and alphPixcel 10: a pixel 45 away gets dValue 5, f 0.5 and
            // alpha 127; one 52 away gets alpha 0; one 30 away keeps its original alpha.
            if (distance > halfR)
            {
                cs[i].a = 0;
            }
            else if (alphPixcel > 0)
            {
                dValue = halfR - distance;
                if (alphPixcel > dValue)
                {
                    float f = dValue / alphPixcel;
                    cs[i].a = (byte)(Mathf.FloorToInt(f * 255));
                }
            }
        }

        Texture2D texture = new Texture2D(targetSize, targetSize);

        texture.SetPixels32(cs);
        texture.Apply();
        long end = DateTime.Now.Ticks;
        Debug.Log("Image Round, width:" + sourceTexture.width + ",height:" + sourceTexture.height + ",milliseconds:" + (end - start) * 0.001f + ", startTicks:" + start + ",endTicks:" + end);

        return texture;
    }

    int DateTimeToStamp(DateTime time)
    {
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }
}
