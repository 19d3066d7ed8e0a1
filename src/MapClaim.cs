/*
 * Claim button on the map. While enabled it listens for clicks and shows the enable or disable
 * sprite according to uiMap.canClaim. A click starts uiMap.Claim only when uiMap.curGold is at
 * least 100.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapClaim : MonoBehaviour
{
    public UIMap uiMap;
    private Button _btnClaim;
    public Sprite enable;
    public Sprite disable;

    private Button btnClaim
    {
        get
        {
            if (_btnClaim == null)
            {
                _btnClaim = GetComponent<Button>();
            }
            return _btnClaim;
        }
    }

    void OnEnable()
    {
        btnClaim.onClick.AddListener(OnClaimClick);
        SetClaimSpriteEnable(uiMap.canClaim);
    }

    void OnDisable()
    {
        // Dropping all listeners pairs with the AddListener in OnEnable, so re-enabling keeps a
        // single OnClaimClick handler.
        btnClaim.onClick.RemoveAllListeners();
    }

    void OnClaimClick()
    {
        if (uiMap.curGold < 100) { return; }
        StartCoroutine(uiMap.Claim());
    }

    public void SetClaimSpriteEnable(bool btnEnable = true)
    {
        // The sprite is set on the button's second child, not on the button itself.
        transform.GetChild(1).GetComponent<Image>().sprite = btnEnable ? this.enable : this.disable;
    }
}
