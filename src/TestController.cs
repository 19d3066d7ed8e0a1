/*
 * Drives a debug panel on the home screen. Awake finds its child buttons by name, attaches
 * TestButtonHandler to five build and five repair buttons, and wires ten test buttons to handlers.
 * Most handlers only raise events through EventCenter or flip global settings such as time scale,
 * network timeout and saved prefs.
 */
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//主页的测试界面
public class TestController : MonoBehaviour {
    Button[] buildButtons = new Button[5];
    Button[] repairButtons = new Button[5];
    Button[] testButtons = new Button[10];

	void Awake() {
        //建造和修复两个按钮
        for (int i = 0; i < 5; i++) {
            // Buttons 1 to 5 build and Buttons 6 to 10 repair the same building. For example, i =
            // 0 pairs Button 1 with Button 6 at index 0. A missing child throws here.
            Button build = transform.Find("Button " + (i + 1)).GetComponent<Button>();
            Button repair = transform.Find("Button " + (i + 6)).GetComponent<Button>();
            //为每个按钮都加上对处理器
            TestButtonHandler buildHandler = build.gameObject.AddComponent<TestButtonHandler>();
            buildHandler.index = i;
            buildHandler.type = TestButtonType.Build;
            TestButtonHandler repairHandler = repair.gameObject.AddComponent<TestButtonHandler>();
            repairHandler.index = i;
            repairHandler.type = TestButtonType.Repair;
            buildButtons[i] = build;
            repairButtons[i] = repair;
        }

        //测试功能按钮，不同功能不同处理
        for (int i = 0; i < 10; i++) {
            // Test1 to Test10 map to testButtons[0] to [9], and labels and listeners are assigned
            // below by position.
            Button button = transform.Find("Test"+(i + 1)).GetComponent<Button>();
            testButtons[i] = button;
        }
        
        testButtons[0].GetComponentInChildren<Text>().text = "慢放";
        testButtons[0].onClick.AddListener(OnSlowPlay);

        testButtons[1].GetComponentInChildren<Text>().text = "镜头抖动";
        testButtons[1].onClick.AddListener(OnShake);

        testButtons[2].GetComponentInChildren<Text>().text = "隐藏过岛";
        testButtons[2].onClick.AddListener(OnHideFindNewIsland);
        
        testButtons[3].GetComponentInChildren<Text>().text = "自己被打";
        testButtons[3].onClick.AddListener(OnSelfBeAttacked);

        testButtons[4].GetComponentInChildren<Text>().text = "Loading";
        testButtons[4].onClick.AddListener(OnLoading);

        testButtons[5].GetComponentInChildren<Text>().text = "重设超时";
        testButtons[5].onClick.AddListener(OnTimeout);

        testButtons[6].GetComponentInChildren<Text>().text = "登出";
        testButtons[6].onClick.AddListener(OnLogout);

        testButtons[7].GetComponentInChildren<Text>().text = "盾掉";
        testButtons[7].onClick.AddListener(OnShieldAttack);

        testButtons[8].GetComponentInChildren<Text>().text = "清除数据";
        testButtons[8].onClick.AddListener(OnDeletePrefs);

        testButtons[9].GetComponentInChildren<Text>().text = "体力动画";
        testButtons[9].GetComponentInChildren<Text>().text = "卸载资源";
        testButtons[9].onClick.AddListener(OnUnloadResources);
	}

    /// <summary>
    /// Toggles between normal and one-tenth speed, and any other time scale returns to 1.
    /// </summary>
    private void OnSlowPlay() {
        //使时间变慢
        Time.timeScale = Time.timeScale == 1f ? 0.1f : 1f;
    }

    private void OnShake() {
        //晃动镜头
        Global.camera.Shake(0.4f);
    }

    private void OnLoading() {
        //测试转圈圈
        EventCenter.Invoke("LoadingActive",true);
    }

    private void OnHideFindNewIsland(){
        FindNewIslandPanel.Hide();
    }

	private void OnSelfBeAttacked()
	{
		JsonData extraData = new JsonData();
        extraData["id"] = 3;
        // Half the time the attack is shielded, and only an unshielded hit raises building 0's
        // status by one, which a repair click then resets.
        bool isShield = Random.value < 0.5f;
        extraData["defend"] = isShield;
        Global.islandData.buildingsStatus[0] += isShield ? 0 : 1;
		EventCenter.Invoke("SelfBeAttacked", extraData);
	}

    /// <summary>
    /// Sends OnApplicationPause with false through the GameController hierarchy.
    /// </summary>
    private void OnPauseGame() {
        var gc = GameObject.Find("GameController").GetComponent<GameController>();
        gc.BroadcastMessage("OnApplicationPause",false);
    }

    private void OnTimeout() {
        // Toggles between a 10 second and a 0.01 second default timeout, and any other value
        // becomes 10.
        Config.DefaultTimeout = (Config.DefaultTimeout == 10f ? 0.01f : 10f);
    }

    private void OnLogout() {
        EventCenter.Invoke("Logout");
    }

    private void OnTest() {
        Debug.Log (buildButtons [0].gameObject.GetComponent<Image> () == null, null);
    }

    private void OnShieldAttack() {
        EventCenter.Invoke("ShieldAttacked");
    }

    private void OnDeletePrefs() {
        // Wipes every saved PlayerPrefs key for the app, not only test values.
        PlayerPrefs.DeleteAll();
    }

    private void OnAddEnergy() {
        // Requests energy five above the current value, with effect 1.
        EventCenter.Invoke("AddEnergy", Utils.Hash("energy", Global.wheelData.energy + 5, "effect", 1));
    }

    private void OnUnloadResources()
    {
        Resources.UnloadUnusedAssets();
        // Unloads the scene at build index 1 after freeing unused assets.
        SceneManager.UnloadScene(1);
    }
}
