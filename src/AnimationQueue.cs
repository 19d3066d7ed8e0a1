/*
 * Runs queued Animate callbacks one after another. Play dequeues the next callback and passes Play
 * itself as its completion callback, so each animation starts the next one when it finishes. When
 * the queue is empty, the optional AniFinished callback runs.
 */
using System.Collections;

public class AnimationQueue {
    Queue aniQueue;
    AniFinished allAniFinished;
    public AnimationQueue(AniFinished fn = null)
    {
        aniQueue = new Queue();
        allAniFinished = fn;
    }
    public void Play()
    {
        if (aniQueue.Count > 0)
        {
            Debug.Log("Finished One Ani");
            Animate ani = (Animate)aniQueue.Dequeue();
            ani(Play);            
        }
        else
        {
            Debug.Log("All ani finished");
            if (allAniFinished != null)
                allAniFinished();
        }
    }

    public AnimationQueue Add(Animate fn)
    {
        aniQueue.Enqueue(fn);
        return this;
    }

    AnimationQueue Parallel(Animate fn)
    {
        return this;
    }
}
