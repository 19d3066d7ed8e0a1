/*
 * An enumerator that sets a transform's local or world position to the next roadmap entry on each
 * MoveNext and returns false once the array is used up.
 */
using UnityEngine;
using System.Collections;

//根据路程帧控制position
public class MoveByRoadmap : IEnumerator
{
    int index = 0;
    Transform target;
    Vector3[] roadmap;
    bool isLocal;

    public MoveByRoadmap(Transform target, Vector3[] roadmap, bool isLocal)
    {
        if (roadmap == null || target == null)
        {
            Debug.LogError("Invalid Arguments.");
        }
        this.target = target;
        this.roadmap = roadmap;
        this.isLocal = isLocal;
    }

    public object Current
    {
        get
        {
            return index;
        }
    }

    public void Reset()
    {
        index = 0;
    }

    public bool MoveNext()
    {
        // The index is not advanced past the end, so later calls keep returning false until Reset.
        if (index >= roadmap.Length)
        {
            return false;
        }
        else
        {
            if (isLocal)
            {
                target.localPosition = roadmap[index];
            }
            else
            {
                target.position = roadmap[index];
            }
            index++;
            return true;
        }
    }
}
