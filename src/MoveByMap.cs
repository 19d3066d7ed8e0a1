/*
 * An enumerator that writes the next entry of a position array and of an Euler-angle array to a
 * transform on each MoveNext, in local or world space. Each call applies one entry of each map and
 * advances a shared index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveByMap : IEnumerator
{
    int index = 0;
    Transform target;
    Vector3[] positionMap;
    Vector3[] eulerAnglesMap;
    bool isLocal;

    public MoveByMap(Transform target, Vector3[] positionMap, Vector3[] eulerAnglesMap, bool isLocal)
    {
        if (target == null)
        {
            Debug.LogError("Target cannot be null.");
        }
        this.target = target;
        this.positionMap = positionMap;
        this.eulerAnglesMap = eulerAnglesMap;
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
        // A null map counts as empty, and the maps may differ in length: 3 positions and 5 angle
        // sets give five true results, with positions set only on the first three.
        bool isOver = true;
        //position
        if (positionMap != null && index < positionMap.Length)
        {
            isOver = false;
            if (isLocal)
            {
                target.localPosition = positionMap[index];
            }
            else
            {
                target.position = positionMap[index];
            }
        }
        //eulerAngles
        if (eulerAnglesMap != null && index < eulerAnglesMap.Length)
        {
            isOver = false;
            if (isLocal)
            {
                target.localEulerAngles = eulerAnglesMap[index];
            }
            else
            {
                target.eulerAngles = eulerAnglesMap[index];
            }
        }

        // Current returns this advanced index, so after the first step it is 1.
        index++;

        // Returns false only once both maps are past their end.
        return !isOver;
    }
}
