/*
 * Sizes and places this object to fill the inside of its parent's sliced sprite. Each LateUpdate
 * where the parent rect's centre has moved, the rect is shrunk by the sprite border, and its width
 * and height plus 5, rounded, become the local scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapFillCenter : MonoBehaviour
{
    private Vector4 border;
    private Image img;
    private Vector2 center;
    void Awake()
    {
        img = transform.parent.GetComponent<Image>();
        border = img.sprite.border;
    }

    void LateUpdate()
    {
        Rect rect = img.rectTransform.rect;
        // Only a change of centre triggers recalculation; a resize that keeps the same centre is
        // not picked up.
        if (rect.center == center)
        {
            return;
        }
        center = rect.center;

        Vector3 scale = Vector3.one;
        rect.xMin += border.x;
        rect.xMax -= border.z;
        rect.yMin += border.y;
        rect.yMax -= border.w;

        scale.x = Mathf.Round(rect.width + 5f);
        scale.y = Mathf.Round(rect.height + 5f);
        transform.localScale = scale;
        // The centre is also pushed 4 units along z.
        transform.localPosition = (Vector3)rect.center + Vector3.forward * 4f;
    }
}
