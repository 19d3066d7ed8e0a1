/*
 * Shows or hides this object on "MaskActive" events, counting shows so it stays up until every
 * show has been matched by a hide. At Start it raises a show itself and the matching hide once the
 * game status reaches Playing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CanvasMask : MonoBehaviour {
    /// <summary>
    /// Static, so every CanvasMask shares one count; it is clamped back to 0 when it drops to or
    /// below 0.
    /// </summary>
    public static int activeTimes = 0;

    void Awake() {
        EventCenter.AddListener("MaskActive", OnMaskActive);
    }

    void OnDestroy() {
        EventCenter.RemoveListener("MaskActive", OnMaskActive);
    }

    private IEnumerator Start() {
        EventCenter.Invoke("MaskActive", true);
        while (Global.gameStatus != GameStatus.Playing) {
            yield return 0;
        }

        EventCenter.Invoke("MaskActive", false);
    }

    private void OnMaskActive(object args) {
        bool maskActive = (bool)args;
        if (this == null || gameObject == null) {
            return;
        }
        if (maskActive) {
            activeTimes += 1;
            gameObject.SetActive(true);
        }
        else {
            activeTimes -= 1;
            if (activeTimes <= 0) {
                activeTimes = 0;
                gameObject.SetActive(false);
            }
        }
    }
}
