/*
 * Drives a tutorial highlight on the map. Show aims the mask at maskTarget, or at the click target
 * when none is given, and aims the click hint at the click target, both with the same scale. Hide
 * removes both, and OnDestroy clears both targets and unloads unused assets.
 */
using UnityEngine;

public class MapGuide : MonoBehaviour
{
    public GuideClick click;
    public GuideMask mask;

    void Awake()
    {
        click.gameObject.SetActive(true);
        mask.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        mask.target = null;
        click.target = null;
        Resources.UnloadUnusedAssets();
    }

    public void Show(Transform transform, float scale = 1, bool sliced = false, Transform maskTarget = null)
    {
        mask.sliced = sliced;
        if (maskTarget == null) { maskTarget = transform; }

        // The as-cast yields null when the target is not a RectTransform.
        mask.target = new GuideMaskTarget(maskTarget as RectTransform, Vector2.one * scale);
        mask.Show(false);
        click.Show(new GuideClickTarget(transform, scale), 0f);
    }

    public void Hide()
    {
        click.Hide();
        mask.Hide(false);
    }
}
