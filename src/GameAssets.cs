/*
 * Holds sprites and prefabs assigned in the inspector, including name-to-sprite pairs, for other
 * code to read.
 */
using UnityEngine;

public class GameAssets : MonoBehaviour
{
    public Sprite[] heads;
    public GameObject shiledPrefab;
    public GameObject buildingDestoryPrefab;
    public Sprite roundSprite;
    public GameObject[] fillCenterPrefabs;
    [System.Serializable]
    public class CacheSprite
    {
        public string name;
        public Sprite sp;
    }
    [SerializeField]
    public CacheSprite[] activeIcon;
    public ObjectCache shopSprites;
}
