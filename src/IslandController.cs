/*
 * Drives the visible life of the player's own island. It shows build and repair animations, shield
 * and bomb effects, and the repair panel's visibility. Each action arrives as an EventCenter
 * event, and each handler that plays an animation turns its arguments into a coroutine. The
 * handlers share the Island component found in Awake, which is also published as
 * Global.selfIsland. The repair and star panels exist only after GameStart has loaded them. Camera
 * focus points are computed once for each island and building, then cached.
 */
using Holoville.HOTween;
using Mogo.Util;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IslandController : MonoBehaviour
{
    /// <summary>
    /// Duration handed to the camera's Focus call for build and repair.
    /// </summary>
    private const float focusTime = 2.2f;
    public RectTransform canvas;

    private Island island;
    private RepairPanel repairPanel;
    private BuildStar buildStar;
    private Dictionary<int, Vector3> buildingFocusPositions;
    /// <summary>
    /// Island id for which buildingFocusPositions was filled; -1 forces a fill on first use.
    /// </summary>
    private int cachedIslandId = -1;

    private void Awake()
    {
        // Published globally so other code, such as the game update coroutine, can refresh
        // buildings on this island.
        Global.selfIsland = island = GetComponent<Island>();
    }

    private void OnEnable()
    {
        EventCenter.AddListener<object>("GameStart", OnGameStart);
        EventCenter.AddListener<object>("Build", OnBuild);
        EventCenter.AddListener<object>("Repair", OnRepair);
        EventCenter.AddListener<object>("GetShield", OnGetShield);
        EventCenter.AddListener<object>("CameraStatus", OnCameraChange);
        EventCenter.AddListener<object>("RepairActive", OnRepairVisible);
        EventCenter.AddListener<object>("BuildComplete", OnBuildComplete);
        EventCenter.AddListener<object>("SelfBeAttacked", OnSelfBeAttacked);
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener<object>("GameStart", OnGameStart);
        EventCenter.RemoveListener<object>("Build", OnBuild);
        EventCenter.RemoveListener<object>("Repair", OnRepair);
        EventCenter.RemoveListener<object>("GetShield", OnGetShield);
        EventCenter.RemoveListener<object>("CameraStatus", OnCameraChange);
        EventCenter.RemoveListener<object>("RepairActive", OnRepairVisible);
        EventCenter.RemoveListener<object>("BuildComplete", OnBuildComplete);
        EventCenter.RemoveListener<object>("SelfBeAttacked", OnSelfBeAttacked);
    }

    private void OnGameStart(object args)
    {
        EventCenter.RemoveListener<object>("GameStart", OnGameStart);
        StartCoroutine(OnGameStart());
    }

    /// <summary>
    /// The two panels load in sequence. Until each finishes, repairPanel or buildStar is null,
    /// which is why OnCameraChange checks for null.
    /// </summary>
    private IEnumerator OnGameStart()
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/RepairPanel");
        yield return request;
        GameObject go = Instantiate(request.asset as GameObject);
        go.transform.SetParent(canvas, false);
        repairPanel = go.GetComponent<RepairPanel>();
        // 父节点开启前若赋值，则脚本不会马上执行awake方法
        repairPanel.visible = Global.camera.status == CameraStatus.Island;

        request = Resources.LoadAsync<GameObject>("Prefabs/UI/BuildStarPanel");
        yield return request;
        go = Instantiate(request.asset as GameObject);
        go.transform.SetParent(canvas, false);
        buildStar = go.GetComponent<BuildStar>();
    }

    private void OnBuild(object args)
    {
        Hashtable ht = (Hashtable)args;
        StartCoroutine(Build(ht));
    }

    private IEnumerator Build(Hashtable ht)
    {
        // "index" must be an int and "isShowStar" a bool, or these casts throw. The whole table is
        // later passed to the star effect as well.
        int index = (int)ht["index"];
        bool isShowStar = (bool)ht["isShowStar"];

        // The index is range-checked before any array access. The build is also rejected when the
        // level is 5 or more and the building status is not Undamaged.
        if (index < 0 || index >= 5 || island.data.buildings[index] >= 5 && island.data.buildingsStatus[index] != BuildingStatus.Undamaged)
        {
            Debug.LogError("Build failed." + index + " " + island.data.buildings[index] + " " + island.data.buildingsStatus[index]);
            yield break;
        }
        Vector3 buildingPosition = GetBuildPosition(island.data.islandId, index);
        Global.camera.Focus(buildingPosition, focusTime);      
        // 创建新建筑 关闭
        GameObject oldBuilding = island.GetBuilding(index);
        yield return StartCoroutine(island.CreatBuilding(index, false));
        GameObject newBuilding = island.GetBuilding(index);
        if (newBuilding == null)
        {
            Debug.LogError("Creat building failed.");
            yield break;
        }
        // 播放特效
        GameObject effect = Effects.buildingLevelUp;
        // Turning the effect off and on again restarts it even if it is still playing from an
        // earlier build.
        effect.SetActive(false);
        effect.SetActive(true);
        effect.transform.position = buildingPosition;        
        // The new building stays hidden while the old one shrinks to 30% over 0.3 s. After 1 s the
        // old one is destroyed.
        newBuilding.SetActive(false);
        // 星星特效
        if (isShowStar)
        {
            StartCoroutine(buildStar.PlayStarEffect(buildingPosition, ht, 0.2f));
        }
        if (oldBuilding != null)
        {
            HOTween.To(oldBuilding.transform, 0.3f, new TweenParms().Prop("localScale", oldBuilding.transform.localScale * 0.3f));
        }
        yield return new WaitForSeconds(1);
        // 关闭老建筑
        if (oldBuilding != null)
        {
            GameObject.Destroy(oldBuilding);
        }
        if (newBuilding != null)
        {
            newBuilding.SetActive(true);
            Vector3 newBuildingScale = newBuilding.transform.localScale;
            // Regrows from 30% of its own scale: a scale of (1,1,1) starts at (0.3,0.3,0.3) and
            // eases back over 0.5 s with an overshoot.
            newBuilding.transform.localScale = newBuildingScale * 0.3f;
            HOTween.To(newBuilding.transform, 0.5f, new TweenParms().Prop("localScale", newBuildingScale).Ease(EaseType.EaseOutBack));
        }
    }

    private void OnRepair(object args)
    {
        int index = (int)args;
        StartCoroutine(Repair(index));
    }

    /// <summary>
    /// Level 0 cannot be repaired. A Damage status rebuilds at once with the flag true and no
    /// animation. An Undamaged status plays the same swap as Build, but with a 0.5 s shrink, no
    /// stars and no overshoot. Any other status does nothing.
    /// </summary>
    private IEnumerator Repair(int index)
    {
        if (island.data.buildings[index] <= 0)
        {
            Debug.LogError("Cannot repair. The building level is 0. buildingIndex:" + index);
            yield break;
        }
        if (island.data.buildingsStatus[index] == BuildingStatus.Damage)
        {
            yield return StartCoroutine(island.CreatBuilding(index, true));
        }
        else if (island.data.buildingsStatus[index] == BuildingStatus.Undamaged)
        {
            Vector3 buildingPosition = GetBuildPosition(island.data.islandId, index);
            Global.camera.Focus(buildingPosition, focusTime);
            GameObject oldBuilding = island.GetBuilding(index);
            yield return StartCoroutine(island.CreatBuilding(index, false));
            GameObject newBuilding = island.GetBuilding(index);
            if (newBuilding == null)
            {
                Debug.LogError("Creat building failed.");
                yield break;
            }
            // 播放特效
            GameObject effect = Effects.buildingLevelUp;
            effect.SetActive(false);
            effect.SetActive(true);
            effect.transform.position = buildingPosition;
            newBuilding.SetActive(false);
            if (oldBuilding != null)
            {
                HOTween.To(oldBuilding.transform, 0.5f, new TweenParms().Prop("localScale", oldBuilding.transform.localScale * 0.3f));
            }
            yield return new WaitForSeconds(1);
            // 关闭老建筑
            if (oldBuilding != null)
            {
                GameObject.Destroy(oldBuilding);
            }
            if (newBuilding != null)
            {
                newBuilding.SetActive(true);
                Vector3 newBuildingScale = newBuilding.transform.localScale;
                newBuilding.transform.localScale = newBuildingScale * 0.3f;
                HOTween.To(newBuilding.transform, 0.5f, new TweenParms().Prop("localScale", newBuildingScale));
            }
        }
    }

    private void OnGetShield(object args)
    {
        // Deactivates an active shield first, so the flicker starts over rather than continuing.
        if (island.shield.gameObject.activeSelf)
        {
            island.shield.gameObject.SetActive(false);
        }

        island.shield.TransformScale(null, Vector3.zero);
        island.shield.PlayFlicker(true);
    }

    private void OnCameraChange(object args)
    {
        if (Global.camera.status == CameraStatus.Island)
        {
            island.data.TryFindNewIsland();
        }
        if (repairPanel != null)
        {
            repairPanel.visible = Global.camera.status == CameraStatus.Island;
        }
    }

    void OnRepairVisible(object args)
    {
        repairPanel.visible = (bool)args;
    }
    
    void OnBuildComplete(object args)
    {
        repairPanel.visible = true;
    }

    private void OnSelfBeAttacked(object args)
    {
        LitJson.JsonData json = args as LitJson.JsonData;
        // "id" is 1-based, so id 3 becomes index 2. A missing id gives -1, which logs and returns
        // if GetBuilding yields null.
        int buildingIndex = JsonUtils.GetInt(json, "id", 0) - 1;
        bool shieldOn = JsonUtils.GetBool(json, "defend", false);
        GameObject building = island.GetBuilding(buildingIndex);
        if (building == null)
        {
            Debug.LogError("User has no building to attack. index:" + buildingIndex);
            return;
        }
        Vector3 effectOffset = Island.GetBombConfig(island.data.islandId, buildingIndex);
        // 炸弹特效
        if (island.shield.gameObject.activeSelf)
        {
            island.shield.gameObject.SetActive(false);
        }
        if (shieldOn)
        {
            island.shield.TransformScale(building, effectOffset);
            Vector3 offset;
            // At scale 1 the break point is raised by (0,1,2): an offset of (2,0,3) becomes
            // (2,1,5). At any other scale all three axes move by 1, so (2,0,3) becomes (3,1,4).
            if (island.shield.scale == 1)
            {
                offset = effectOffset - new Vector3(0F, -1F, -2F);
            }
            else
            {
                offset = effectOffset + Vector3.one;
            }
            island.shield.breakPosition = offset;
            island.shield.PlayFlicker(true);
            island.shield.PlayBomb();
            AudioPlayer.Play("AttackShieldCrack.mp3");
        }
        else
        {
            // The pooled bomb effect goes back to its pool when it deactivates, and it is parented
            // to the island at the bomb offset. The building is then recreated with the same true
            // flag that the Damage branch of Repair uses.
            GameObject effect = Effects.buildingBombPool.Retrive();
            Effects.buildingBombPool.RecycleOnDeactive(effect);
            effect.gameObject.SetActive(true);
            effect.transform.SetParent(island.transform);
            effect.transform.localPosition = effectOffset;
            StartCoroutine(island.CreatBuilding(buildingIndex, true));
        }
    }

    private Vector3 GetBuildPosition(int islandId, int buildingIndex)
    {
        // Changing islands throws away the cache, so focus points never leak from one island's
        // layout to another.
        if (cachedIslandId != island.data.islandId)
        {
            buildingFocusPositions = new Dictionary<int, Vector3>();
            cachedIslandId = island.data.islandId;
        }
        if (!buildingFocusPositions.ContainsKey(buildingIndex))
        {
            // The configured local point is turned into world space once per index, so the cached
            // value reflects the island's transform at its first use.
            buildingFocusPositions[buildingIndex] = transform.TransformPoint(Island.GetBuildConfig(islandId, buildingIndex));
        }
        return buildingFocusPositions[buildingIndex];
    }
}
