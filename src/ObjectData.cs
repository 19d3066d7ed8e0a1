/*
 * Holds a string array on a GameObject, with no behaviour of its own.
 */
using UnityEngine;

public class ObjectData : MonoBehaviour {

    public string[] data;
}
