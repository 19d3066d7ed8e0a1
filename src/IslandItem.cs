/*
 * Drives one island entry in the map UI. Parse fills in the name, the island sprite and the miner
 * display through the IslandShow held in dao, and the data overload also subscribes to the island
 * data's gold and level events. Gold changes rewrite the earn-speed text. Level changes play a
 * miner jump-down and then re-parse the miners. Release and OnDestroy remove both handlers, so a
 * reused or destroyed item stops reacting to its old data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IslandItem : MonoBehaviour {

    public Text islandName;
    public Text earnSpeed;
    public IslandShow dao;

    private UIMap uiMap;

    public MapIslandData islandData;

    void Awake()
    {
        uiMap = GameObject.Find("/UI_Map").GetComponent<UIMap>();
    }

    void OnDestroy()
    {
        UnsubscribeIslandData();
    }

    public void Release()
    {
        UnsubscribeIslandData();
        islandData = null;
    }

    private void UnsubscribeIslandData()
    {
        if (islandData != null)
        {
            islandData.GoldChange -= HandleGoldChange;
            islandData.LevelChange -= HandleLevelChange;
        }
    }

    /// <summary>
    /// 金钱发生变化
    /// </summary>
    /// <param name="obj"></param>
    void HandleGoldChange(int obj)
    {
        // The text is blanked when no data is attached or the map's canDig flag is false; the
        // id-only and parameterless Parse overloads pass 0 and go through this same check.
        if (islandData == null || !uiMap.canDig)
        {
            earnSpeed.text = string.Empty;
        }
        else 
        {
            earnSpeed.text = string.Format(Language.GetText("Map.DailyMoneyForm"), Utils.FormatNum(obj));
        }
    }

    /// <summary>
    /// 等级发生变化
    /// </summary>
    /// <param name="obj"></param>
    void HandleLevelChange(int obj)
    {
        StartCoroutine(OnLevelChange(obj));
    }

    IEnumerator OnLevelChange(int level)
    {
        // level is 1-based here: level 3 takes its start point from kuanggongs[2] and jumps miner
        // index 2, so level must be at least 1.
        Vector3 startPos = uiMap.kgl.kuanggongs[level - 1].transform.position;
        yield return StartCoroutine(dao.JumpDown(level - 1, startPos));
        // This runs only after the jump coroutine has finished. Miners are put to sleep when the
        // map's curGold has reached maxGold.
        dao.Parse(level, uiMap.curGold >= uiMap.maxGold);
    }

    public void Parse(MapIslandData data, bool isShowDetails = true)
    {
        UnsubscribeIslandData();
        // The earlier data's handlers are removed first, so switching data never leaves the item
        // subscribed to two islands.
        islandData = data;
        islandName.text = AssetBundleManager.islandAssets[data.id].islandName;
        dao.SetLineActive(true);
        dao.dao.sprite = Global.maps[data.id];

        HandleGoldChange(data.gold);

        // Handlers from any earlier data are removed above, so each Parse leaves one subscription.
        islandData.GoldChange += HandleGoldChange;
        islandData.LevelChange += HandleLevelChange;

        dao.Parse(islandData.level, uiMap.curGold >= uiMap.maxGold);
    }

    public void Parse(int id)
    {
        // The id one past the user's highest island is shown as a "coming soon" placeholder, with
        // the path line hidden.
        if (id == Global.userData.maxIslandId + 1)
        {
            islandName.text = Language.GetText("Island.comingSoon");
            dao.SetLineActive(false);
        }
        else
        {
            islandName.text = AssetBundleManager.islandAssets[id].islandName;
            dao.SetLineActive(true);
        }
        HandleGoldChange(0);
        dao.Parse();
    }

    public void Parse()
    {
        islandName.text = AssetBundleManager.islandAssets[Global.islandData.islandId].islandName;
        dao.SetLineActive(true);
        HandleGoldChange(0);
        dao.dao.sprite = Global.maps[Global.islandData.islandId];
        dao.Parse();
    }
}
