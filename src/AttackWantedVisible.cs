/*
 * Shows the wanted badge and its reward amount only while the attack panel lists a wanted target,
 * and checks this one frame after each enable rather than during OnEnable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AttackWantedVisible : MonoBehaviour
{
    private Image img;
    private Text txt;

	void Awake()
    {
        img = GetComponent<Image>();
        // The label is expected to be the first child of this object.
        txt = transform.GetChild(0).GetComponent<Text>();
    }

	void OnEnable()
    {
        StartCoroutine(Enable());
    }

    IEnumerator Enable()
    {
        yield return null;
        img.enabled = AttackTargetPanel.hasWanted;
        txt.enabled = AttackTargetPanel.hasWanted;
        if (txt.enabled)
        {
            txt.text = Utils.FormatNum(Global.userData.wantedMoney);
        }
    }
}
