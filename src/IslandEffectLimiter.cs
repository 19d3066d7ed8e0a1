/*
 * Pins its object's world height to the shared positionY while limit is on; otherwise it restores
 * the local position captured in Start.
 */
using UnityEngine;

public class IslandEffectLimiter : MonoBehaviour
{
    public static float positionY;
    public bool limit = false;
    [HideInInspector]
    public Vector3 localPosition;

    void Start()
    {
        localPosition = transform.localPosition;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (limit)
        {
            // Clamps when above positionY, or when parent motion has pulled it below its stored
            // local height; e.g. positionY 0 and world y 0.3 resets y to 0.
            if (transform.position.y > positionY || (transform.position.y <= positionY && transform.localPosition.y < localPosition.y))
            {
                transform.position = new Vector3(transform.position.x, positionY, transform.position.z);
            }
        }
        else
        {
            transform.localPosition = localPosition;
        }
    }
}
