/*
 * Relays an animation event upward as an "AnimationEvent" message.
 */
using UnityEngine;

public class AnimationEventListener : MonoBehaviour
{

    public void Listener()
    {
        Debug.Log("Listener called");
        SendMessageUpwards("AnimationEvent");
    }
}
