/*
 * Activates exactly one shadow object from the list; an out-of-range index falls back to the
 * first.
 */
using UnityEngine;

public class IslandEffectShadow : MonoBehaviour 
{
    public GameObject[] shadows;

    public void SetShadow(int shadowIndex = 0)
    {
        if (shadowIndex < 0 || shadowIndex >= shadows.Length)
        {
            shadowIndex = 0;
        }

        for (int i = 0; i < shadows.Length; i++)
        {
            shadows[i].SetActive(i == shadowIndex);
        }
    }
}
