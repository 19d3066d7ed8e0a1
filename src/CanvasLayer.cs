/*
 * Sets three child containers once at Start so UI inside them fits the screen. One keeps the
 * reference height with a compensating scale, one takes the canvas size at unit scale, and the
 * adaptive one copies whichever of the two suits the current aspect ratio. The CanvasScaler, found
 * in a parent when not assigned, gives both the reference resolution and the canvas rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasLayer : MonoBehaviour {
    private static bool isInitialized = false;

    public CanvasScaler scaler;
	public RectTransform matchHeight;
	public RectTransform matchWidth;
	public RectTransform adaptive;

    private Vector2 resolution;
    private RectTransform canvasRect;
    private Vector2 matchHeightSize;
    private Vector3 matchHeightScale;
    private Vector2 matchWidthSize;
    private Vector3 matchWidthScale;

    void Awake() {
        if (scaler == null) {
            scaler = GetComponentInParent<CanvasScaler>();
        }
        canvasRect = scaler.transform as RectTransform;
    }
    
    void Start() {
        Adaptive();
    }

    private void Adaptive() {
        Vector2 resolution = GetResolution();

        // Example: a 1920x1080 reference on a 2400x1080 screen gives a size of 2400x1080 and a
        // scale of (1080/1080)/(2400/1920) = 0.8.
        Vector2 matchHeightSize = new Vector2(scaler.referenceResolution.y * resolution.x / resolution.y, scaler.referenceResolution.y);
        Vector3 matchHeightScale = Vector3.one * (resolution.y / scaler.referenceResolution.y) / (resolution.x / scaler.referenceResolution.x);
        Vector2 matchWidthSize = canvasRect.sizeDelta;
        Vector3 matchWidthScale = Vector3.one;

        matchHeight.sizeDelta = matchHeightSize;
        matchHeight.localScale = matchHeightScale;
        matchWidth.sizeDelta = matchWidthSize;
        matchWidth.localScale = matchWidthScale;

        // Screens at least as wide as the reference (height/width not above it) take the
        // height-matched layout; taller screens take the canvas-sized one.
        if (resolution.y / resolution.x <= scaler.referenceResolution.y / scaler.referenceResolution.x) {
            adaptive.sizeDelta = matchHeightSize;
            adaptive.localScale = matchHeightScale;
        } else {
            adaptive.sizeDelta = matchWidthSize;
            adaptive.localScale = matchWidthScale;
        }
    }

    private static Vector2 GetResolution() {
        Vector2 resolution = new Vector2(Screen.width, Screen.height);
        return resolution;
    }
}
