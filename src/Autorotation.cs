/*
 * Rotates the transform by eulerAnglesVelocity degrees on each call, in world or local space,
 * calling Rotate once per physics step or once per frame as isFixed chooses.
 */
using UnityEngine;

public class Autorotation : MonoBehaviour
{
    public bool worldSpace = false;
    public bool isFixed = true;
    public Vector3 eulerAnglesVelocity = Vector3.zero;

    void FixedUpdate()
    {
        if (isFixed)
        {
            Rotate();
        }
    }

    void Update()
    {
        if (!isFixed)
        {
            Rotate();
        }
    }

    void Rotate()
    {
        if (eulerAnglesVelocity != Vector3.zero)
        {
            // The amount is not scaled by time, so (0,1,0) with a 0.02 s fixed step turns 50
            // degrees per second.
            transform.Rotate(eulerAnglesVelocity, worldSpace ? Space.World : Space.Self);
        }
    }
}
