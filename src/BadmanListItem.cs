/*
 * Shows one bad-guy row for a BadGuysData entry, setting its action button and label from the
 * status and the wanted-me flag. A click on that button reports the click and then, for a guest,
 * opens the connect prompt; otherwise it reports the open, hides the enclosing UIBadman and opens
 * either the wanted purchase or the wanted use dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadmanListItem : MonoBehaviour
{
    public Text nick;
    public Text attack;
    public int status;
    public string uid;
    public GameObject btn;
    public Text text;

    private BadGuysData mData;


    public BadGuysData data
    {
        get
        {
            return mData;
        }

        set
        {
            mData = value;
            if (mData != null)
            {
                nick.text = mData.nick;
                attack.text = mData.attack.ToString();
                status = mData.status;
                uid = mData.uid;
                // Status 1 gives an active, animated button using sp[0]. Statuses 2 and 3 give a
                // disabled, still button using sp[1] with their own labels. Any other value leaves
                // the button as it was.
                switch (status)
                {
                    case 1:
                        btn.GetComponent<Image>().sprite = sp[0];
                        btn.GetComponent<Animator>().enabled = true;
                        btn.GetComponent<Button>().enabled = true;
                        text.text = Language.GetText("UI.BadGuys.status1");
                        break;
                    case 2:
                        btn.GetComponent<Image>().sprite = sp[1];
                        btn.GetComponent<Animator>().enabled = false;
                        btn.GetComponent<Button>().enabled = false;
                        text.text = Language.GetText("UI.BadGuys.status2");
                        break;
                    case 3:
                        btn.GetComponent<Image>().sprite = sp[1];
                        btn.GetComponent<Animator>().enabled = false;
                        btn.GetComponent<Button>().enabled = false;
                        text.text = Language.GetText("UI.BadGuys.status3");
                        break;
                }
                
            }
            // The wanted-me label overrides whatever label the status set.
            if (mData != null && mData.wantedMe)
            {
                text.text = Language.GetText("UI.BadGuys.wantedMe");
            }
            if (mData != null)
                transform.gameObject.BroadcastMessage("updateData", Utils.Hash("head", mData.head > 0 ? "head/" + mData.head : mData.headUrl));

        }
    }

    public Sprite[] sp = new Sprite[2];

    public void OnWantedClick()
    {
        ReportClick();

        Debug.Log("onwanted click");
        if (Global.isGuest)
        {
            StartCoroutine(UIWantedConnectFB.Show());
        }
        else
        {
            ReportOpen();
            GetComponentInParent<UIBadman>().HideInternal();
            // With no wanted items left the purchase dialog opens; otherwise the use dialog opens.
            // Both get the row's uid and nick.
            if (Global.userData.wantedCount <= 0)
            {
                UIMessage.isUseImmediately = true;
                StartCoroutine(UIWantedBuy.Show(uid,mData.nick));
            }
            else if (Global.userData.wantedCount > 0)
            {
                StartCoroutine(UIWantedUse.Show(uid,mData.nick));
            }
        }


    }


    /// <summary>
    /// Both reports post to "report/unity/" and differ only in the type field.
    /// </summary>
    private void ReportClick()
    {
        WWWForm form = new WWWForm();
        form.AddField("type", "tongjiling");
        HTTP.Submit("report/unity/", form, null);
    }

    private void ReportOpen()
    {
        WWWForm form = new WWWForm();
        form.AddField("type", "tongji");
        HTTP.Submit("report/unity/", form, null);
    }


}
