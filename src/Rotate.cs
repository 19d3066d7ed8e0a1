/*
 * Spins its object about the y axis at 100 degrees per second, starting from its initial
 * orientation.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    Vector3 angle;

    public Rotate()
    {
    }

    void Start()
    {
        angle = this.transform.eulerAngles;
    }

    void Update()
    {
        angle.y += Time.deltaTime * 100f;
        this.transform.eulerAngles = angle;
    }
}
