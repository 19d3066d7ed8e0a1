/*
 * Plays the UI click sound whenever a pointer presses this element.
 */
using UnityEngine;

public class UIClickAudio : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
{
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        AudioPlayer.Play("UIClick.mp3");
    }
}
