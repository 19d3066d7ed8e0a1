/*
 * Keeps one WebSocket connection to the user's socketUrl and turns server pushes into game
 * reactions. The socket lives in a static field, is built lazily by the socket property, and is
 * cleared by Disconnect, OnError and OnClosed so the next access builds a fresh one. OnOpen logs
 * in; Heartbeat, run as a coroutine, sends a heartbeat every 15 seconds or reconnects when the
 * socket is not open. OnMessage dispatches on msgType, updating global data, playing sounds and
 * raising EventCenter events, with attacks handled by OnSelfBeAttacked.
 */
using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using UnityEngine;
using System.Collections;
using LitJson;

public class WebScoketClient
{
    /// <summary>
    /// Shared by all instances; its handlers belong to whichever instance created it.
    /// </summary>
    static WebSocket mSocket = null;

    WebSocket socket
    {
        get
        {
            // Builds and wires the socket only when none exists, so each socket gets its four
            // handlers once.
            if (mSocket == null)
            {
                mSocket = new WebSocket(new Uri(Global.userData.socketUrl));
                mSocket.OnClosed += OnClosed;
                mSocket.OnOpen += OnOpen;
                mSocket.OnError += OnError;
                mSocket.OnMessage += OnMessage;
            }
            return mSocket;
        }
    }

    public WebScoketClient()
    {
        // Connects at once when a URL is set; otherwise only warns, and a later Connect or
        // Heartbeat must open it.
        if (!String.IsNullOrEmpty(Global.userData.socketUrl))
        {
			Connect();
        }
        else
        {
            Debug.LogWarning("socket url is empty!!");
        }
    }

    /// <summary>
    /// The argument is not read; without a socket URL this does nothing.
    /// </summary>
    public void Connect(object o = null)
    {
        if (!String.IsNullOrEmpty(Global.userData.socketUrl))
        {
            Debug.Log("Open");
            socket.Open();
        }
    }

    public void Disconnect()
    {
        if (mSocket != null)
        {
            mSocket.Close();
            mSocket = null;
        }
    }

    void OnOpen(WebSocket socket)
    {
        // Doubled braces are literal in String.Format; uid goes in as a bare value and mtkey as a
        // quoted string.
        socket.Send(String.Format("{{\"msgType\":\"login\", \"uid\":{0}, \"mtkey\":\"{1}\"}}", Global.userData.uid, Global.userData.mtkey));
    }

    void OnError(WebSocket socket, Exception ex)
    {
        Debug.LogError("WebSocketClient OnError:" + (ex == null ? "null" : ex.Message));
        // Dropping the reference makes the next Connect build a new socket instead of reusing the
        // failed one.
        mSocket = null;
    }

    void OnClosed(WebSocket socket, UInt16 code, string message)
    {
        Debug.Log("OnClose:" + message);
        mSocket = null;
    }

    void OnMessage(WebSocket socket, string message)
    {
        Debug.Log("OnMessage:" + message);
        JsonData json = JsonMapper.ToObject(message);
        string msgType = JsonUtils.GetString(json, "msgType");
        switch (msgType)
        {
            case "LoginSucc":
                Debug.Log("Socket LoginSucc");
                break;
            case "hb":
                break;
            case "UserAttack":
                AudioPlayer.Play("UnderAttack.mp3");
                OnSelfBeAttacked(json);
                EventCenter.Invoke("OnlineLoss", null);
                BadGuysModel.Instance.needRefresh = true;
                break;
            case "UserSteal":
                AudioPlayer.Play("UnderStole.mp3");

                // Money is replaced with the server's curMoney, or 0 when absent.
                Global.userData.money = JsonUtils.GetLong(json, "curMoney", 0);
                Handheld.Vibrate();
                int stealMoney = JsonUtils.GetInt(json, "stealMoney");
                CoroutineProxy.Start(UIInform.Show(HandleType.Steal, Utils.ConvertText(JsonUtils.GetString(json, "name")), null, stealMoney));
                EventCenter.Invoke("OnlineLoss", null);
                break;
            case "NewMessage":
                break;
            case "ServerMsg":
                string msgValue = JsonUtils.GetString(json, "type");
                switch (msgValue)
                {
                    case "quit":
                        // quit shows the message and closes the app once it is dismissed; confirm
                        // shows it and opens the forced quit dialog.
                        CoroutineProxy.Start(OnServerMsgQuit(Utils.ConvertText(JsonUtils.GetString(json, "message"))));
                        break;
                    case "confirm":
                        Horn.Show(Utils.ConvertText(JsonUtils.GetString(json, "message")));
                        UIQuit.ShowForce();
                        break;
                    default:
                        Horn.Show(Utils.ConvertText(JsonUtils.GetString(json, "message")));
                        break;
                }
                break;
            case "AddAsset":
                string reason = JsonUtils.GetString(json, "reason");
                if (!String.IsNullOrEmpty(reason))
                {
                    TopTip.Show(reason);
                }
                string type = JsonUtils.GetString(json, "type");
                // Payment grants go to the shop's success handler; other grants update user
                // properties from the message.
                if (type == "pay")
                {
                    ShopController.OnPaySuccess();
                }
                else
                {
                    UserProperty.Update(json);
                }
                break;
            case "Cashking":
                JsonData info = JsonUtils.GetJson(json, "info");
                // The cash king changes only when isChanged is 1 and the name is non-empty with
                // positive money; picture fields come from stealTarget, cur_pic defaulting to 1.
                if (info != null && JsonUtils.GetInt(info, "isChanged") == 1)
                {
                    string name = Utils.ConvertText(JsonUtils.GetString(info, "name"));
                    long money = JsonUtils.GetLong(info, "money");
                    int cur_pic = JsonUtils.GetInt(JsonUtils.GetJson(json, "stealTarget"), "cur_pic", 1);
                    string fbpic = JsonUtils.GetString(JsonUtils.GetJson(json, "stealTarget"), "fbpic");
                
                    if (!string.IsNullOrEmpty(name) && money > 0)
                    {
                        Global.wheelData.cashKing.name = name;
                        Global.wheelData.cashKing.money = money;
                        Global.wheelData.cashKing.cur_pic = cur_pic;
                        Global.wheelData.cashKing.fbpic = fbpic;
                        EventCenter.Invoke("UpdateCashKing");
                    }
                }
                break;
            case "Feedback":
                break;
            case "QuickPay":
                // On Android the server's type and tili override the current values when present,
                // but no SIM forces "official"; other platforms always use "official".
                if (Application.platform == RuntimePlatform.Android)
                {
                    Global.userData.payType = JsonUtils.GetString(json, "type", Global.userData.payType);
                    Global.userData.buyNum = JsonUtils.GetInt(json, "tili", Global.userData.buyNum);

                    if (!Global.userData.isSimAvailiable)
                    {
                        Global.userData.payType = "official";
                    }
                }
                else
                {
                    Global.userData.payType = "official";
                }
                break;
            default:
                Debug.Log(message);
                break;
        }
    }

    IEnumerator OnServerMsgQuit(string msg)
    {
        Horn.Show(msg);
        // Waits two frames, then polls each frame until the horn is no longer visible.
        yield return 0;
        yield return 0;
        do
        {
            yield return 0;
        } while (Horn.visible);
        Application.Quit();
    }

    public IEnumerator Heartbeat()
    {
        while (true)
        {
            yield return new WaitForSeconds(15);
            // Heartbeats with the current time if open; otherwise drops the socket, waits 5
            // seconds and reconnects. The loop never ends on its own.
            if (mSocket!= null && mSocket.IsOpen)
            {
                socket.Send("{\"msgType\":\"hb\", \"time\":" + Utils.ConvertDateTimeInt(DateTime.Now) + "}");
            }
            else
            {
                Disconnect();
                yield return new WaitForSeconds(5);
                Connect();
            }
        }
    }

    public static void OnSelfBeAttacked(JsonData json)
    {
        Handheld.Vibrate();
        string result = JsonUtils.GetString(json, "result");
        bool defend = JsonUtils.GetString(json, "result") == "defense";

        // Stores the defend flag in the message before it reaches "SelfBeAttacked" listeners.
        json["defend"] = defend;
        float delay = 0;
        if (defend)
        {
            EventCenter.Invoke("ShieldAttacked");
            // A defended hit delays the notice by half a second after the shield event.
            delay = 0.5f;
		}
		if (json.Keys.Contains ("planet")) {
			Global.islandData.ParseBuildings (json ["planet"]);
		} 
        EventCenter.Invoke("SelfBeAttacked", json);
        // Results other than defense, damage and destroy keep the Attack type.
        HandleType handleType = HandleType.Attack;
        string petName = null;
        switch (result)
        {
            case "defense":
                // dfType 2 marks a pet defense: the pet loses one full current tili maximum,
                // floored at 0, and grown tili resets unless the pet UI is visible.
                if (JsonUtils.GetInt(json, "dfType", 0) == 2)
                {
                    petName = JsonUtils.GetString(json, "petName");
                    Pet.currentPet.tili = Mathf.Max(0, Pet.currentPet.tili - Pet.currentTiliMax);
                    UIPet.TiliChange();
                    if (!UIPet.isVisible)
                    {
                        Pet.ResetGrownTili();
                    }
                }
                handleType = HandleType.Shield;
                break;
            case "damage":
                handleType = HandleType.Attack;
                break;
            case "destroy":
                handleType = HandleType.Destroy;
                break;
        }
        // id is shifted down by one, so id 3 looks up Common.yourBuildingName2 and a missing id
        // gives -1.
        CoroutineProxy.Start(AttackedTips(JsonUtils.GetString(json, "name"), JsonUtils.GetInt(json, "id", 0) - 1, delay, handleType, petName));
    }

    static IEnumerator AttackedTips(string name, int buildingIndex, float delay, HandleType type, string petName)
    {
        yield return new WaitForSeconds(delay);
        string building = Language.GetText(string.Format("Common.yourBuildingName{0}", buildingIndex));
        CoroutineProxy.Start(UIInform.Show(type, name, building, 0, petName));
    }
}
