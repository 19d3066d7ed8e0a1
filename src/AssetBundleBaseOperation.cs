/*
 * Abstract operation a coroutine can yield on: MoveNext keeps returning true until the subclass
 * reports isDone.
 */
using UnityEngine;
using System.Collections;

public abstract class AssetBundleBaseOperation : IEnumerator
{
    public abstract bool isDone { get; }

    // IEnumerator
    public object Current
    {
        get
        { return null; }
    }

    public bool MoveNext()
    {
        return !isDone;
    }

    public void Reset()
    {
    }
}
