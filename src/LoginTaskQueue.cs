/*
 * Plays the post-login events one at a time once the game is playing: steal, fire, Facebook
 * reward, system reward, then login messages. Run sends the system reward request first so it can
 * complete while the game waits to reach Playing, and SysReward later reads it. Each popup waits
 * until no other popup is open and the camera is in Play. None of this runs while the user's guide
 * value is non-zero.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

namespace Mogo.Util {
/// <summary>
/// 登录队列
/// </summary>
public static class LoginTaskQueue
{
    /// <summary>
    /// Shared between Run, which starts the request, and SysReward, which awaits and reads it.
    /// </summary>
    private static HTTPOperation operation;     //系统奖励
    /// <summary>
    /// Stays true from the request until the login messages finish; it is not set when the guide
    /// check exits early.
    /// </summary>
    public static bool running = false;

    /// <summary>
    /// 登陆数据入队执行
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static IEnumerator Run(JsonData data)
    {
        if (Global.userData.guide != 0) yield break;

        running = true;
        // The request is sent before waiting for Playing, so it loads in the meantime.
        operation = HTTP.Submit("reward/action/");


        while (Global.gameStatus != GameStatus.Playing)
        {
            yield return null;
        }


        //收到攻击
        if (data.Keys.Contains("stealTarget"))
        {
            yield return CoroutineProxy.Start(Steal(data));
        }

        //收到守卫
        if (data.Keys.Contains("fireTarget"))
        {
            yield return CoroutineProxy.Start(Fire(data));
        }

        //收到Facebook好友奖励
        if (Global.userData.connectFbReward == (int)ConnectFb.Reward)
        {
            yield return CoroutineProxy.Start(FBReward());
        }

        //系统奖励
        if (data.Keys.Contains("system_reward") && data["system_reward"].Keys.Contains("reward"))
        {
            yield return CoroutineProxy.Start(SysReward());
        }
        //消息弹窗
        yield return CoroutineProxy.Start(UIMessage.LoginMsg());
        running = false;
    }

    /// <summary>
    /// 被攻击
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static IEnumerator Steal(JsonData data)
    {
        // Expects exactly three entries under stealTarget.
        IslandData[] islandDatas = new IslandData[3];
        for (int i = 0; i < 3; i++)
        {
            islandDatas[i] = new IslandData();
            islandDatas[i].Parse(data["stealTarget"][i]);
        }

        //可以弹窗且在游戏中
        while (Global.isPopup || Global.camera.status != CameraStatus.Play || Global.gameStatus != GameStatus.Playing)
        {
            yield return null;
        }
        // Waits one more frame after the conditions hold, then raises the event.
        yield return null;
        EventCenter.Invoke("Steal",islandDatas);

        // Waits for the camera to return to Play, so the next queued task does not start during
        // the steal sequence.
        while (Global.camera.status != CameraStatus.Play)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 被守卫
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static IEnumerator Fire(JsonData data)
    {
        JsonData fireData = new JsonData();
        fireData["fireTarget"] = data["fireTarget"];

        //可以弹窗且在游戏中
        while (Global.isPopup || Global.camera.status != CameraStatus.Play || Global.gameStatus != GameStatus.Playing)
        {
            yield return null;
        }
        yield return null;
        EventCenter.Invoke("Attack", fireData);

        // As with Steal, the next task waits until the camera is back in Play.
        while (Global.camera.status != CameraStatus.Play)
        {
            yield return null;
        }
    }

    /// <summary>
    /// FB好友奖励
    /// </summary>
    /// <returns></returns>
    private static IEnumerator FBReward()
    {
        yield return CoroutineProxy.Start(ConnectFBReward.Initialize(false));

        while (Global.isPopup || Global.camera.status != CameraStatus.Play)
        {
            yield return null;
        }

        GameObject go = ConnectFBReward.Show();

        // Waits until the popup object is destroyed, then holds four more seconds.
        while (go != null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(4);
    }

    /// <summary>
    /// 系统奖励
    /// </summary>
    /// <returns></returns>
    private static IEnumerator SysReward()
    {
        yield return CoroutineProxy.Start(operation);

        while (Global.isPopup || Global.camera.status != CameraStatus.Play)
        {
            yield return null;
        }

        JsonData json = operation.GetJsonData();
        // A missing or non-zero ret skips the property update.
        if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) yield break;

        yield return UserProperty.Update(json, UserPropertyType.Login);
    }
}
}
