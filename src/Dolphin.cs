/*
 * Raises a WheelSplash event half a unit above the dolphin, then randomly triggers the Jump
 * animation or destroys the object after 0.2 seconds.
 */
using UnityEngine;
using System.Collections;
public class Dolphin : MonoBehaviour {
    public void JumpIn() {
        Hashtable hashTable = new Hashtable();
        hashTable["Play"] = 1;
        hashTable["position"] = transform.position + Vector3.up * 0.5f;
        EventCenter.Invoke("WheelSplash", hashTable);
        if (Random.value > 0.5f) {
            GetComponent<Animator>().SetTrigger("Jump");
        } else {
            Destroy(gameObject, 0.2f);
        }
    }
}
