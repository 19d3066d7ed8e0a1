/*
 * Deactivates the GameObject on the first frame in which none of its own or its children's
 * particle systems is alive.
 */
using UnityEngine;

//粒子系统自身动画结束后,自动不激活
public class AutoDeactiveParticle : MonoBehaviour
{
    ParticleSystem[] particles;

	void Start ()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in particles)
        {
            // A looping system is rejected: the component logs an error and disables itself, so
            // Update never runs the check.
            if (p.loop)
            {
                Debug.LogError("Loop particle can't be auto deactive. Name: " + gameObject.name);
                enabled = false;
                break;
            }
        }
    }

    void Update()
    {
        // Stays true only if every system reports IsAlive false; an empty array also counts as all
        // dead.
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
            gameObject.SetActive(false);
        }
    }
}
