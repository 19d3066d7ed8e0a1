/*
 * On Start, sets every AnimationState of every Animation on this object and its children to the
 * chosen speed, skipping the work when it is 1, then removes itself.
 */
using UnityEngine;

//动画
[AddComponentMenu("Brarolia/AnimationSpeed")]
public class AnimationSpeed : MonoBehaviour
{
    //播放速度
    public float speed = 1f;

	void Start ()
    {
        if (speed != 1)
        {
            Animation[] anis = GetComponentsInChildren<Animation>();
            foreach (Animation ani in anis)
            {
                foreach (AnimationState state in ani)
                {
                    state.speed = speed;
                }
            }
        }
        Destroy(this);
	}
}
