/*
 * Moves this UI object at Awake under a container of the global canvas, picked first by layer
 * (content, popup or world) and then by match mode among that layer's height-matched,
 * width-matched or adaptive containers. Values outside the enums fall back to Content and
 * Adaptive.
 */
using UnityEngine;

public class CanvasLayout : MonoBehaviour {
    public enum Layer {
        Content,
        Popup,
        World
    }

    public enum MatchMode {
        Adaptive,
        MatchHeight,
        MatchWidth,
    }

    public Layer layer;
    public MatchMode matchMode;
    public bool worldPositionStays;

    void Awake() {
        if (Global.canvas == null)
        {
            // The error is logged only outside the editor or for root objects, and only once the
            // game status is no longer None.
            if (!Utils.IsUnityEditor() || transform.parent == null)
            {
                if (Global.gameStatus != GameStatus.None)
                {
                    Debug.LogError(string.Format("Global.canvas is null. Game status: {0} GameObject: {1}", Global.gameStatus, gameObject.name));
                }
            }
        }


        CanvasLayer canvasLayer;
        switch (layer) {
            case Layer.Popup:
                canvasLayer = Global.canvas.popup;
                break;
            case Layer.World:
                canvasLayer = Global.canvas.world;
                break;
            case Layer.Content:
            default:
                canvasLayer = Global.canvas.content;
                break;
        }

        RectTransform matchLayer;
        switch (matchMode) {
            case MatchMode.MatchHeight:
                matchLayer = canvasLayer.matchHeight;
                break;
            case MatchMode.MatchWidth:
                matchLayer = canvasLayer.matchWidth;
                break;
            case MatchMode.Adaptive:
            default:
                matchLayer = canvasLayer.adaptive;
                break;
        }
        // worldPositionStays picks whether the object keeps its world placement or its local
        // values under the new parent.
        transform.SetParent(matchLayer, worldPositionStays);
    }
}
