/*
 * Holds wheel state parsed from server JSON: energy, timers, the cash king and the slot items.
 * Setting energy raises "EnergyChanged" only when the value differs. Parse rebuilds the items on
 * each call and, for a new island, records a slot whose value changed; Wheel.ChangeWheel turns the
 * wheel to that slot, and ResetChangedItem clears it. GetStarMoneyFactor maps the island id to a
 * factor in steps of 50.
 */
using LitJson;

public class WheelData
{
    public int mEnergy;
    public BasicInfo cashKing;
    public int energyUpdateTime;
    public int nextEnergyTime;
    public int maxTili;
    public int recover;
    public int changedItemIndex;
    public WheelItem changedItem;
    public WheelItem[] items;

    public int energy
    {
        get { return mEnergy; }
        set
        {
            // The event fires before assignment, so listeners get the new value while mEnergy
            // still holds the old one.
            if(value != energy)
            {
                EventCenter.Invoke("EnergyChanged", value);
            }
            mEnergy = value;
        }
    }

    public void Parse(JsonData json, bool isNewIsland = false)
    {
        if(json == null)
        {
            Debug.Log("[WheelData] Json is null");
            return;
        }
        maxTili = JsonUtils.GetInt(json, "maxTili", 0);
        energy = JsonUtils.GetInt(json, "tili", 0);
        recover = JsonUtils.GetInt(json, "recover", 0);
        nextEnergyTime = JsonUtils.GetInt(json, "time", 0);
        // An object "stealTarget" fills the cash king; a missing or array value resets it to empty
        // fields with cur_pic 1. cashKing must already be set.
        if(json.Keys.Contains("stealTarget") && !json["stealTarget"].IsArray)
        {
            cashKing.name = Utils.ConvertText(JsonUtils.GetString(json["stealTarget"], "name"));
            cashKing.money = JsonUtils.GetLong(json["stealTarget"], "money", 0);
            cashKing.cur_pic = JsonUtils.GetInt(json["stealTarget"], "cur_pic", 1);
			cashKing.fbpic = JsonUtils.GetString(json["stealTarget"], "fbpic");
        }
        else
        {
            cashKing.name = string.Empty;
            cashKing.money = 0;
            cashKing.cur_pic = 1;
			cashKing.fbpic = string.Empty;
        }

        JsonData infos = JsonUtils.GetJson(json, "info");
        int length = infos.Count;
        WheelItem[] newItems = new WheelItem[length];
        int id = 0;
        long val = 0;
        for(int i = 0; i < length; i++)
        {
            id = JsonUtils.GetInt(infos[i], "id");
            val = JsonUtils.GetLong(infos[i], "value");			
            // The value passes through HardCode.AdvancedWheel by ref before it is stored.
            HardCode.AdvancedWheel(id, ref val);
            newItems[i] = new WheelItem(id, JsonUtils.GetString(infos[i], "type"), val);
            // Only slots present in both lists are compared; only the last changed slot is
            // kept.
            if(isNewIsland && items != null && i < items.Length && items[i].value != newItems[i].value)
            {
                changedItemIndex = i;
                changedItem = items[i];
            }
        }
        // Replaced only after the loop, so every comparison above uses the previous list.
        items = newItems;
    }

    public void ResetChangedItem()
    {
        changedItemIndex = -1;
        changedItem = null;
    }

    /// <summary>
    /// Island 7 gives 150, ids below 4 give 0, and 21 and above give 450.
    /// </summary>
    public static int GetStarMoneyFactor()
    {
        int islandId = Global.islandData.islandId;
        if(islandId < 4)
        {
            return 0;
        }
        if(islandId >= 4 && islandId < 6)
        {
            return 100;
        }
        if(islandId >= 6 && islandId < 9)
        {
            return 150;
        }
        if(islandId >= 9 && islandId < 11)
        {
            return 200;
        }
        if(islandId >= 11 && islandId < 14)
        {
            return 250;
        }
        if(islandId >= 14 && islandId < 16)
        {
            return 300;
        }
        if(islandId >= 16 && islandId < 19)
        {
            return 350;
        }
        if(islandId >= 19 && islandId < 21)
        {
            return 400;
        }
        if(islandId >= 21)
        {
            return 450;
        }
        return 0;
    }
}
