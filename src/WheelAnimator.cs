/*
 * Keeps an Animator frozen at speed 0 on the state it starts in and sets it to speed 1 on camera
 * changes: always on ToIsland, and on ToPlay only when the previous status was Island or
 * NewIsland. On enable it jumps to that state, at its start in Play status or at normalized time
 * 0.51 otherwise, and freezes there again.
 */
using UnityEngine;

public class WheelAnimator:MonoBehaviour
{
    Animator animator;
    int stateNameHash;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.speed = 0;
        // Captured before any playback, so OnEnable can always return to the same state.
        stateNameHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }

    void OnEnable()
    {        
        if(animator == null)
        {
            Debug.Log("Animator is null");
            return;
        }
        if(Global.camera.status == CameraStatus.Play)
        {
            animator.CrossFade(stateNameHash, 0, 0, 0);
        }
        else
        {
            // A transition duration of 0 snaps at once; 0.51 starts just past the middle of the
            // clip.
            animator.CrossFade(stateNameHash, 0, 0, 0.51F);
        }
        animator.speed = 0;
        EventCenter.AddListener("CameraStatus", OnCameraChange);
    }
    void OnDisable()
    {
        EventCenter.RemoveListener("CameraStatus", OnCameraChange);
    }
    void OnCameraChange(object args)
    {
        CameraStatus status = (CameraStatus)args;
        switch(status)
        {
            case CameraStatus.ToIsland:
                PlayAnimation();
                break;
            case CameraStatus.ToPlay:
                if(Global.camera.previousStatus == CameraStatus.Island || Global.camera.previousStatus == CameraStatus.NewIsland)
                {
                    PlayAnimation();
                }
                break;
        }
    }
    public void PlayAnimation()
    {
        if(animator != null)
        {
            animator.speed = 1;
        }
    }
    public void PauseAnimation()
    {
        if(animator != null)
        {
            animator.speed = 0;
        }
    }
}
