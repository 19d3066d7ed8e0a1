/*
 * Lets renderers loaded with an island use lightmaps appended to the scene's lightmap list at
 * runtime. A static map records, per islandId, the index at which that island's lightmaps start.
 * LoadLightmap reads texture pairs from the island's loaded bundle, and AddLightmap appends them
 * and records the start. Each component's LoadSettings then adds its own lightmapIndex to that
 * start. SetIslandId must tag the components, and the lightmaps must be added, before the
 * components' Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightmapSetter : MonoBehaviour
{
    static Dictionary<int, int> islandLightmapIndexs = new Dictionary<int, int>();

    public int lightmapIndex;
    public Vector4 lightmapScaleOffset;

    [HideInInspector]
    public int islandId;

    void Start()
    {
        LoadSettings();
        if (Application.isPlaying)
        {
            // In play mode the settings are applied once and the component then removes itself.
            Destroy(this);
        }
    }

    public void LoadSettings()
    {
        var r = GetComponent<MeshRenderer>();

        // Without a registered island, the renderer keeps its current lightmap settings. Example:
        // start 3 and lightmapIndex 1 give renderer index 4.
        if (!islandLightmapIndexs.ContainsKey(islandId)) return;

        r.lightmapIndex = islandLightmapIndexs[islandId] + lightmapIndex;
        r.lightmapScaleOffset = lightmapScaleOffset;
    }

    public static bool IsLightmapAdded(int islandId)
    {
        return islandLightmapIndexs.ContainsKey(islandId);
    }

    public static void SetIslandId(GameObject go, int islandId)
    {
        var comps = go.GetComponentsInChildren<LightmapSetter>();
        for (int i = 0; i < comps.Length; i++)
        {
            comps[i].islandId = islandId;
        }
    }

    public static void LoadLightmap(int islandId)
    {
        if(Config.BackedGI && !IsLightmapAdded(islandId))
        {
            var ab = Island.GetLoadedIsland(islandId);
            List<Texture2D> lightmapFars = new List<Texture2D>();
            List<Texture2D> lightmapNears = new List<Texture2D>();
            int index = 0;
            // Reads pairs by index from 0 and stops at the first index missing either texture;
            // pairs 0 and 1 present leaves index at 2.
            while (true)
            {
                var far = ab.LoadAsset<Texture2D>("Lightmap-" + index + "_comp_light");
                if(far == null)
                {
                    break;
                }
                var near = ab.LoadAsset<Texture2D>("Lightmap-" + index + "_comp_dir");
                if(near == null)
                {
                    break;
                }
                lightmapFars.Add(far);
                lightmapNears.Add(near);
                index++;
            }
            if (index > 0)
            {
                AddLightmap(islandId, lightmapFars.ToArray(), lightmapNears.ToArray());
            }
            else
            {
                Debug.LogError("The AssetBundle doesn't contains lightmap textures. IslandID:" + islandId);
            }
        }
    }

    public static void AddLightmap(int islandId, Texture2D[] lightmapFars, Texture2D[] lightmapNears)
    {
        if (IsLightmapAdded(islandId)) return;

        // Mismatched arrays use only the shorter length.
        int count = Mathf.Min(lightmapFars.Length, lightmapNears.Length);
        LightmapData[] insertLightmaps = new LightmapData[count];
        for (int i = 0; i < count; i++)
        {
            LightmapData ld = new LightmapData();
            ld.lightmapFar = lightmapFars[i];
            ld.lightmapNear = lightmapNears[i];
            insertLightmaps[i] = ld;
        }

        int originCount = LightmapSettings.lightmaps.Length;
        // Existing lightmaps keep their indices; 3 existing plus 2 new gives 5 entries and a start
        // of 3 for this island.
        LightmapData[] newLightmaps = new LightmapData[originCount + count];
        System.Array.Copy(LightmapSettings.lightmaps, newLightmaps, originCount);
        System.Array.Copy(insertLightmaps, 0, newLightmaps, originCount, count);

        LightmapSettings.lightmaps = newLightmaps;
        islandLightmapIndexs.Add(islandId, originCount);

        Debug.Log("Add lightmaps. islandId:" + islandId);
    }

    public static void RemoveAll()
    {
        // Only the start map is cleared; LightmapSettings.lightmaps is untouched, and a later
        // AddLightmap appends again after its current entries.
        islandLightmapIndexs = new Dictionary<int, int>();
    }
}
