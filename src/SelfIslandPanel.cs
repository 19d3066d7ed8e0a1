/*
 * Popup for browsing the player's earlier islands, numbered from 1 up to one below the current
 * islandId. The private islandId setter does all validation. An id in range updates the arrows and
 * name and raises ToSelfIsland; anything else resets to 0 and clears the panel. Show opens the
 * popup and registers a back-navigation entry. OnClose closes it and raises HideFriendIsland and
 * CloseWindow, while Hide only closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
public class SelfIslandPanel : MonoBehaviour {
    public Text nick;
    public Text level;
    public Text islandName;
    public ImgUtils head;
    public Button lastButton;
    public Button nextButton;
    public Button closeButton;

    private Popup popup;
    private int mIslandId;
    void Awake() {
        popup = GetComponentInChildren<Popup>();
        islandId = 0;
        lastButton.onClick.AddListener(ToLast);
        nextButton.onClick.AddListener(ToNext);
        closeButton.onClick.AddListener(OnClose);
    }
    public void Show(int islandId) {
        // Ignored while the popup is already open or when the same island is requested again.
        if(popup.visible || islandId == this.islandId) {
            return;
        }
        StartCoroutine(popup.Show(false));
        this.islandId = islandId;
        nick.text = Global.userData.nick;
				level.text = Global.userData.stars.ToString();
        // The head key is a preset path "head/<n>" when head is positive, otherwise the platform
        // avatar URL.
        head.updateData(Utils.Hash("head", Global.userData.head > 0 ? "head/" + Global.userData.head : Global.userData.headUrl));
        BackInfo back = new BackInfo(this.name);
        back.close = OnClose;
        EventCenter.Invoke("WindowChange", back);
    }
    public void Hide() {
        if (!popup.visible) {
            return;
        }
        StartCoroutine(popup.Hide(false));
        islandId = 0;
    }
    public void ToLast() {
        islandId--;
    }
    public void ToNext() {
        islandId++;
    }
    private void OnClose() {
        StartCoroutine(popup.Hide(false));
        EventCenter.Invoke("HideFriendIsland", null);
        islandId = 0;
        BackInfo back = new BackInfo(this.name);
        EventCenter.Invoke("CloseWindow", back);
    }
    private int islandId {
        get { return mIslandId; }
        set {
            // Returning on an equal value keeps a repeated assignment from raising ToSelfIsland
            // twice.
            if (value == islandId) {
                return;
            }
            // Example with current islandId 4: ids 1 to 3 are valid. At 1 the last arrow hides,
            // and at 3 the next arrow hides. Arrows past either end give 0 or 4, which clears the
            // panel.
            if (value > 0 && value < Global.islandData.islandId) {
                mIslandId = value;
                lastButton.gameObject.SetActive(mIslandId > 1);
                nextButton.gameObject.SetActive(mIslandId < Global.islandData.islandId - 1);
                islandName.text = AssetBundleManager.islandAssets[mIslandId].islandName;
                EventCenter.Invoke("ToSelfIsland", mIslandId);
            } else {
                mIslandId = 0;
                lastButton.gameObject.SetActive(false);
                nextButton.gameObject.SetActive(false);
                islandName.text = string.Empty;
            }
        }
    }
}
