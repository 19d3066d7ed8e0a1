/*
 * Forwards the end of a shield rotation upward as "ShieldRotateFinished".
 */
using UnityEngine;

public class ShieldRotate : MonoBehaviour {

    public void RotateFinished()
    {
        SendMessageUpwards("ShieldRotateFinished");
    }
}
