/*
 * Per-island placement data kept as a ScriptableObject inside each island's bundle; each array
 * holds one entry per building slot, five in all.
 */
using UnityEngine;

[System.Serializable]
public class SerializableTransform
{
    public Vector3 position;
    public Vector3 eulerAngles;
    /// <summary>
    /// Island.GetDestroyConfig treats a zero scale as no entry.
    /// </summary>
    public Vector3 scale;
}

public class IslandConfig : ScriptableObject
{
    [SerializeField]
    public SerializableTransform[] destory = new SerializableTransform[5];
    
    public Vector3[] damage = new Vector3[5];

    public Vector3[] bomb = new Vector3[5];

    public Vector3[] build = new Vector3[5];

    public Vector3 treasure;

    public Vector3[] attackSelect = new Vector3[5];

    public static Vector3 FlaseValue = new Vector3(-2147483648, -2147483648, -2147483648);
}
