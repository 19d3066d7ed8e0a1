/*
 * Treasure chest placed at the island's treasure point on enable, with its animation frozen. Open
 * turns on the particle and restarts the first animator state recorded in Awake. It then yields
 * each frame until that state's normalized time reaches 1.
 */
using UnityEngine;
using System.Collections;
public class Treasure : MonoBehaviour {
    [HideInInspector]
    public int rewardEnergy;
    [HideInInspector]
    public Animator animator;
    public GameObject particle;
    private int stateNameHash;
    void Awake() {
        animator = GetComponentInChildren<Animator>();
        animator.speed = 0;
        // The hash is read while speed is 0, so it names the state the chest starts in.
        stateNameHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }
    void OnEnable() {
        particle.SetActive(false);
        animator.speed = 0;
        transform.localPosition = Island.GetTreasureConfig(Global.islandData.islandId);
    }
    public IEnumerator Open() {
        particle.SetActive(true);
        animator.CrossFade(stateNameHash, 0);
        animator.speed = 1;
        while (!isAnimationComplete()) {
            yield return 0;
        }
    }
    public bool isAnimationComplete() {
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
    }
}
