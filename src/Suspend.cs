/*
 * Bobs an object back and forth along range around its starting position. In UNIFORM mode,
 * percentage runs 0→1→0 linearly and maps to positions from initialPosition − range to
 * initialPosition + range. PHYSICS mode ensures a Rigidbody without gravity exists.
 */
using UnityEngine;
using UnityEngine.Events;
public class Suspend :MonoBehaviour{
    public enum SuspendType { PHYSICS, UNIFORM }
    public float period;
    public Vector3 range;
    public SuspendType suspendType;
    public bool worldSpace;
    private bool reverse=false;
    private Vector3 initialPosition;
    /// <summary>
    /// 0.5 maps to the starting position, so motion begins from the centre.
    /// </summary>
    private float percentage=0.5f;
    private void Awake()
    {
        // Captured once, in the space chosen by worldSpace at Awake time.
        initialPosition = worldSpace ? transform.position : transform.localPosition;
        if (suspendType == SuspendType.PHYSICS)
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb= gameObject.AddComponent<Rigidbody>();
                rb.useGravity = false;
            }
            
        }
    }
    private void FixedUpdate()
    {
        if (period <= 0) return;
        if (suspendType == SuspendType.PHYSICS)
        {
            var rb = GetComponent<Rigidbody>();
            if (rb == null)
                return;
        }
        else if (suspendType == SuspendType.UNIFORM)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. With period 2 and a 0.02 step,
            // percentage moves 0.01 per call, so one end-to-end sweep takes period seconds.
            percentage += (reverse ? -1 : 1) * Time.deltaTime / period;
            if (percentage >= 1)
            {
                // Reflects any overshoot. For example, 1.004 becomes 0.996 and the direction
                // flips.
                percentage = 1 - (percentage - 1);
                reverse = true;
            }
            else if (percentage <= 0)
            {
                percentage = -percentage;
                reverse = false;
            }
            if (worldSpace)
                transform.position = initialPosition - range + range * 2 * percentage;

            else
                transform.localPosition = initialPosition - range + range * 2 * percentage;
        }
    }
}
