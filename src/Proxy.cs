/*
 * Hosts coroutines for code that is not a MonoBehaviour. Two lazily created host objects are used.
 * Start, Stop and StopAll work on a scene-bound host. StartWithoutStop uses a separate host kept
 * across scene loads.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// An empty MonoBehaviour that exists only so StartCoroutine has a component to run on.
/// </summary>
public class CoroutineBehaviour : MonoBehaviour
{
}

public class CoroutineProxy
{
    private static CoroutineBehaviour mBehaviour;
    private static CoroutineBehaviour mNotDestoryBehaviour;       
    private static CoroutineBehaviour behaviour
    {
        get
        {
            // After a scene unload Unity treats the destroyed host as null, so a new one is
            // created on the next call.
            if (mBehaviour == null)
            {
                GameObject go = new GameObject("CoroutineProxy");
                mBehaviour = go.AddComponent<CoroutineBehaviour>();
            }
            return mBehaviour;
        }
    }

    private static CoroutineBehaviour notDestoryBehaviour
    {
        get
        {
            if (mNotDestoryBehaviour == null)
            {
                GameObject go = new GameObject("CoroutineProxy");
                GameObject.DontDestroyOnLoad(go);
                mNotDestoryBehaviour = go.AddComponent<CoroutineBehaviour>();
            }
            return mNotDestoryBehaviour;
        }
    }

    public static Coroutine Start(IEnumerator routine)
    {
        return behaviour.StartCoroutine(routine);
    }

    public static void Stop(Coroutine routine)
    {
        behaviour.StopCoroutine(routine);
    }

    /// <summary>
    /// Only stops coroutines on the scene-bound host; StartWithoutStop routines keep running.
    /// </summary>
    public static void StopAll()
    {
        behaviour.StopAllCoroutines();
    }

    public static Coroutine StartWithoutStop(IEnumerator routine)
    {
        return notDestoryBehaviour.StartCoroutine(routine);
    }
}
