/*
 * Keeps an instantiated copy of the effect prefab, parked inactive under the panel. ShowEffect
 * moves it onto the camera at a fixed local offset and enables it. HideEffect returns it to the
 * panel and disables it.
 */
using UnityEngine;
public class StealUserPanel : MonoBehaviour {
    public StealUser selectedUser;
    [SerializeField]
    public StealUser[] users = new StealUser[3];
    [SerializeField]
    private GameObject effect;
    void Awake() {
        // The serialized prefab reference is replaced by the copy, so later calls move the
        // instance.
        effect = GameObject.Instantiate(effect) as GameObject;
        effect.transform.SetParent(transform);
        effect.SetActive(false);
    }
    public void ShowEffect() {
        effect.transform.SetParent(Global.camera.transform);
        effect.transform.localPosition = new Vector3(-0.02458051f, 0.300352f, 1.00337f);
        effect.SetActive(true);
    }
    public void HideEffect() {
        effect.transform.SetParent(transform);
        effect.SetActive(false);
    }
}
