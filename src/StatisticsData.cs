/*
 * Holds counters for a player's attacks and steals, and for being attacked or stolen from, filled
 * from a server JSON object by Parse.
 */
using UnityEngine;
using LitJson;

public struct StatisticsData
{
    public int damageTimes;
    public int destroyTimes;
    public int fireTimes;
    /// <summary>
    /// Money totals are long, while every count is int.
    /// </summary>
    public long fireGet;
    
    public int stealSucTimes;
    public int stealFailTimes;
    public int stealTimes;
    public long stealGet;
    
    public int damagedTimes;
    public int destroyedTimes;
    public int defensedTimes;
    public int StoledTimes;

    /// <summary>
    /// A null json only logs and leaves every field as it was; otherwise each field is read from
    /// its own key through JsonUtils.
    /// </summary>
    public void Parse(JsonData json)
    {
        if (json == null)
        {
            Debug.Log("[StatisticsData] Json is null");
            return;
        }
        
        fireTimes = JsonUtils.GetInt(json, "attack_total");
        damageTimes = JsonUtils.GetInt(json, "attack_damage");
        destroyTimes = JsonUtils.GetInt(json, "attack_destroy");
        fireGet = JsonUtils.GetLong(json, "attack_money");

        stealTimes = JsonUtils.GetInt(json, "steal_total");
        stealSucTimes = JsonUtils.GetInt(json, "steal_succ");
        stealFailTimes = JsonUtils.GetInt(json, "steal_fail");
        stealGet = JsonUtils.GetLong(json, "steal_money");

        defensedTimes = JsonUtils.GetInt(json, "attacked_defense");
        damagedTimes = JsonUtils.GetInt(json, "attacked_damage");
        destroyedTimes = JsonUtils.GetInt(json, "attacked_destroy");
        // Counts times this player was stolen from, read from "stealed_total".
        StoledTimes = JsonUtils.GetInt(json, "stealed_total");
    }
}
