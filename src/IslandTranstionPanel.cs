/*
 * Animates the move to a new island: a scroll panel slides in from the left, then a ship icon
 * sails from the previous island's map toward the current one. After that, the panel either drops
 * off screen (Hide) or lowers partway and fades in a title (Lower). Show, Hide and Lower are
 * coroutines for a caller to yield on. Show reads both islandId and islandId - 1, so islandId must
 * be at least 1. After Lower, the next CameraStatus event fades the title out and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;
public class IslandTranstionPanel : MonoBehaviour{
    public RectTransform panel;
    public RectTransform content;
    public RectTransform ship;
    public Image current;
    public Image next;
    public Text currentName;
    public Text nextName;
    public IslandLoading loading;
    private CanvasGroup cg;
    private Vector2 lowerPosition;
    private Vector2 lowerPosition2;
    private Vector2 shipStartPosition;
    private Vector2 shipEndPosition;
    void Awake() {
        // Both targets come from the popup canvas height. lowerPosition2 sits a further half panel
        // height down, so Hide moves the panel lower than Lower does.
        lowerPosition = new Vector2(0, -Global.canvas.popup.matchWidth.sizeDelta.y / 2);
        lowerPosition2 = new Vector2(0, -Global.canvas.popup.matchWidth.sizeDelta.y / 2 - panel.sizeDelta.y / 2);
        shipStartPosition = ship.anchoredPosition;
        shipEndPosition = new Vector2(60, 52);
        cg = transform.FindChild("Title").GetComponent<CanvasGroup>();
        // Starts hidden; Show activates it. The positions cached above stay valid for every later
        // Show.
        gameObject.SetActive(false);
    }
    public IEnumerator Show() {
        loading.gameObject.SetActive(false);
        gameObject.SetActive(true);
        panel.gameObject.SetActive(true);
        // Every Show resets the panel, title alpha and ship, so repeated transitions replay from
        // the same start.
        panel.anchoredPosition = new Vector2(-690, 0);
        cg.alpha = 0;
        ship.anchoredPosition = shipStartPosition;
        int nextId = Global.islandData.islandId;
        // The previous island is one below the current; with islandId 3 the panel shows map 2
        // sailing toward map 3.
        int currentId = nextId - 1;
        current.sprite = Global.maps[currentId];
        current.SetNativeSize();
        next.sprite = Global.maps[nextId];
        next.SetNativeSize();
        currentName.text = AssetBundleManager.islandAssets[currentId].islandName;
        nextName.text = AssetBundleManager.islandAssets[nextId].islandName;
        yield return new WaitForSeconds(0.2f);
        AudioPlayer.Play("ScrollOpen.mp3");
        var tweener = HOTween.To(panel, 0.75f, new TweenParms().Prop("anchoredPosition", Vector2.zero));
        yield return StartCoroutine(tweener.WaitForCompletion());
        // The ship tween starts after a 0.5 second delay while the sail sound starts at 0.2
        // seconds, so the sound leads the motion.
        tweener = HOTween.To(ship, 2, new TweenParms().Prop("anchoredPosition", shipEndPosition).Delay(0.5f));
        AudioPlayer.Play(new AudioParms("NewIslandSail.mp3").Delay(0.2f));
        yield return StartCoroutine(tweener.WaitForCompletion());
        yield return new WaitForSeconds(1);
    }
    public IEnumerator Hide() {
        AudioPlayer.Play("NewIslandLowerMap.mp3");
        var tweener = HOTween.To(panel, 0.5f, new TweenParms().Prop("anchoredPosition", lowerPosition2));
        yield return StartCoroutine(tweener.WaitForCompletion());
        panel.gameObject.SetActive(false);
    }
    public IEnumerator Lower() {
        AudioPlayer.Play("NewIslandLowerMap.mp3");
        var tweener = HOTween.To(panel, 0.5f, new TweenParms().Prop("anchoredPosition", lowerPosition));
        yield return StartCoroutine(tweener.WaitForCompletion());
        ShowTitle();
    }
    private void ShowTitle() {
        cg.gameObject.SetActive(true);
        PlumpText[] texts = GetComponentsInChildren<PlumpText>();
        texts[0].text = string.Format(Language.GetText("FindNewIsland.newTitle1"), AssetBundleManager.islandAssets[Global.islandData.islandId].islandName);
        cg.alpha = 0;
        HOTween.To(cg, 0.5f, new TweenParms().Prop("alpha", 1));
        // The title stays visible until the camera reports a status change.
        EventCenter.AddListener("CameraStatus", OnCameraMove);
    }
    private void OnCameraMove(object obj) {
        HOTween.To(cg, 0.5f, new TweenParms().Prop("alpha", 0).OnComplete(() => { cg.gameObject.SetActive(false); }));
    }
}
