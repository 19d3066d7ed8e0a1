/*
 * Rewrites the star count text from the player's data whenever StarChanged fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUIStar : MonoBehaviour
{
  private Text text;

  private void Start()
  {
    text = GetComponent<Text>();

    EventCenter.AddListener("StarChanged", OnStarChanged);
  }

  private void OnStarChanged(object args)
  {
    text.text = Global.userData.stars.ToString();
  }
}
