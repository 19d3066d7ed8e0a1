/*
 * Applies new money, energy, wanted-count and item values to the player and plays the matching
 * reward effects. Add methods turn deltas into targets from the current values, and Update methods
 * take absolute targets. Every public method leads to UpdateInternal running as a coroutine and
 * returns the started coroutine. UpdateInternal waits for popups and menus to close and for a
 * suitable camera state, then raises the reward events in a fixed order. Only rising values are
 * written or celebrated; items are passed on whenever present.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using Holoville.HOTween;

public class UserProperty {
    /// <summary>
    /// Written into an item's JSON by the Add methods and read back in UpdateInternal as the
    /// isDelta argument of Pet.ReceiveItemWithEffect.
    /// </summary>
    private const string itemDeltaKey = "itemDelta";

    public static Coroutine Add(JsonData json, UserPropertyType type = UserPropertyType.Normal) { //合并消息推送请求的处理逻辑
        // Missing keys count as 0, so only the amounts present are added; the same json is then
        // passed on as the item.
        long money = JsonUtils.GetLong(json, "money", 0);
        int energy = JsonUtils.GetInt(json, "tili", 0);
        int wantedCount = JsonUtils.GetInt(json, "tongjiling", 0);
        if (json != null) json[itemDeltaKey] = true;
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money + money, Global.wheelData.energy + energy, Global.userData.wantedCount + wantedCount, json, type));
    }

    public static Coroutine Add(long money, int energy, int wantedCount, JsonData item, UserPropertyType type = UserPropertyType.Normal) {
        if (item != null) item[itemDeltaKey] = true;
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money + money, Global.wheelData.energy + energy, Global.userData.wantedCount + wantedCount, item, type));
    }

    public static Coroutine AddMoney(long money, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(AddMoneyInternal(money, type));
    }

    /// <summary>The player whose money addition is running; a new player after a logout waits for none.</summary>
    private static UserData moneyAddUser;

    /// <summary>
    /// Money additions for the same player run one at a time, and each target is read after
    /// waiting: two AddMoney(100) calls from 1000 give 1100, then 1200. The other Add methods read
    /// the current values when called.
    /// </summary>
    private static IEnumerator AddMoneyInternal(long money, UserPropertyType type) {
        while (moneyAddUser != null && moneyAddUser == Global.userData) yield return 0;
        UserData user = moneyAddUser = Global.userData;
        yield return CoroutineProxy.Start(UpdateInternal(Global.userData.money + money, Global.wheelData.energy, Global.userData.wantedCount, null, type));
        // Cleared only if the slot still holds this player; a later call for a different player
        // may have replaced it.
        if (moneyAddUser == user) moneyAddUser = null;
    }

    public static Coroutine AddEnergy(int energy, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money, Global.wheelData.energy + energy, Global.userData.wantedCount, null, type));
    }

    public static Coroutine AddMoneyAndEnergy(long money, int energy, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money + money, Global.wheelData.energy + energy, Global.userData.wantedCount, null, type));
    }

    public static Coroutine AddWantedCount(int wantedCount, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money, Global.wheelData.energy, Global.userData.wantedCount + wantedCount, null, type));
    }

    public static Coroutine AddItem(JsonData item, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money, Global.wheelData.energy, Global.userData.wantedCount, item, type));
    }

    public static Coroutine Update(JsonData json, UserPropertyType type = UserPropertyType.Normal) {
        // Missing keys keep the current value, so an absent field never counts as an increase.
        long money = JsonUtils.GetLong(json, "money", Global.userData.money);
        int energy = JsonUtils.GetInt(json, "tili", Global.wheelData.energy);
        int wantedCount = JsonUtils.GetInt(json, "tongjiling", Global.userData.wantedCount);
        return CoroutineProxy.Start(UpdateInternal(money, energy, wantedCount, json, type));
    }

    public static Coroutine Update(long money, int energy, int wantedCount, JsonData item, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(money, energy, wantedCount, item, type));
    }

    public static Coroutine UpdateMoney(long money, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(money, Global.wheelData.energy, Global.userData.wantedCount, null, type));
    }

    public static Coroutine UpdateEnergy(int energy, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money, energy, Global.userData.wantedCount, null, type));
    }

    public static Coroutine UpdateMoneyAndEnergy(long money, int energy, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(money, energy, Global.userData.wantedCount, null, type));
    }

    public static Coroutine UpdateWantedCount(int wantedCount, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money, Global.wheelData.energy, wantedCount, null, type));
    }

    public static Coroutine UpdateItem(JsonData item, UserPropertyType type = UserPropertyType.Normal) {
        return CoroutineProxy.Start(UpdateInternal(Global.userData.money, Global.wheelData.energy, Global.userData.wantedCount, item, type));
    }

    private static IEnumerator UpdateInternal(long money, int energy, int wantedCount, JsonData item, UserPropertyType type = UserPropertyType.Normal) {
        var buyItem = JsonUtils.GetJson(item, "buyItem");
        // Lookup order is item.buyItem, then item.petFeedTili.buyItem, then the item itself. So
        // buyItem is null only when item is null, and any item passes the early exit below.
        if (buyItem == null) buyItem = JsonUtils.GetJson(JsonUtils.GetJson(item, "petFeedTili"), "buyItem");
        if (buyItem == null) buyItem = item;
        // Nothing rises and there is no item: return at once. Targets at or below the current
        // values are never written anywhere in this method.
        if (money <= Global.userData.money && energy <= Global.wheelData.energy && wantedCount <= Global.userData.wantedCount && buyItem == null) yield break;
        float startTime = Time.time;
        while (Global.isPopup || UIMenu.isShow) {
            yield return 0;
        }
        // Login and System updates always show effects; other types do only if popups and menus
        // closed within 3 s. For example, a popup closing after 4 s skips the wanted-count effect
        // and its 2.5 s wait.
        bool showEffect = type == UserPropertyType.Login || type == UserPropertyType.System ? true : Time.time - startTime <= 3.0f;
        if (money > Global.userData.money || energy > Global.wheelData.energy) { //投喂道具返回钱或者体力增加的时候
            // Money and energy effects need the Play camera state; other updates also accept
            // Island or Pet.
            if (Global.camera.status == CameraStatus.Island) {
                yield return Global.camera.Play(CameraStatus.Play);
            }
            while (Global.camera.status != CameraStatus.Play) {
                yield return 0;
            }
            if (type == UserPropertyType.Login || type == UserPropertyType.System) {
                yield return CoroutineProxy.Start(UIPushReward.Show(money, energy, type == UserPropertyType.Login));
            }
        } else {
            while (Global.camera.status != CameraStatus.Play && (Global.camera.status != CameraStatus.Island && Global.camera.status != CameraStatus.Pet)) {
                yield return 0;
            }
        }
        EventCenter.Invoke("MaskActive", true);
        if (money > Global.userData.money) {
            // With null args, the RewardMoney handler shows no purchase prefab and uses no delay;
            // its prefabs stay visible 2.5 s, the length of this wait.
            EventCenter.Invoke("RewardMoney", null);
            Global.userData.money = money;
            yield return new WaitForSeconds(2.5f);
        }

        if (energy > Global.wheelData.energy) {
            // Energy is only handed to the AddEnergy event, not stored here; effect is 2 for Pay
            // updates and 1 for all others.
            EventCenter.Invoke("AddEnergy", Utils.Hash("energy", energy, "effect", type == UserPropertyType.Pay ? 2 : 1));
            yield return new WaitForSeconds(5);
        }
        // The mask covers only the money and energy effects; the wanted count and items follow
        // without it.
        EventCenter.Invoke("MaskActive", false);

        if (wantedCount > Global.userData.wantedCount) {
            Global.userData.SetWantedCount(wantedCount, showEffect);
            if (showEffect) yield return new WaitForSeconds(2.5f);
        }
        if (buyItem != null) {
            bool isDelta = JsonUtils.GetBool(item, itemDeltaKey, false);
            Pet.ReceiveItemWithEffect(buyItem, isDelta);
            yield return new WaitForSeconds(2.5f);
        }
    }
}
