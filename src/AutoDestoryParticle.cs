/*
 * Destroys the GameObject once none of its particle systems is alive, or after maxLifetime
 * seconds, whichever comes first.
 */
using UnityEngine;

//粒子系统自身动画结束后,自动销毁
public class AutoDestoryParticle : MonoBehaviour
{
    public float maxLifetime = 60f;
    ParticleSystem[] particles;

    void Start()
    {
        particles = GetComponentsInChildren<UnityEngine.ParticleSystem>();
        foreach (ParticleSystem p in particles)
        {
            if (p.loop)
            {
                Debug.LogError("Loop particle can't be auto Destory. Name: " + gameObject.name);
                enabled = false;
                break;
            }
        }
        // This timer is scheduled even when a looping system has disabled the component, so the
        // object is still destroyed after maxLifetime seconds, 60 by default.
        Destroy(gameObject, maxLifetime);
    }

    void Update()
    {
        bool allDead = true;
        foreach (var p in particles)
        {
            if (p.IsAlive())
            {
                allDead = false;
                break;
            }
        }
        if (allDead)
        {
            Destroy(gameObject);
        }
    }
}
