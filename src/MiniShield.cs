/*
 * Holds a per-building scale that Shield copies onto itself.
 */
using UnityEngine;
public class MiniShield : MonoBehaviour {
    public float scale = 1;
}
