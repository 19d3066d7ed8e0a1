using System.Collections;
using UnityEngine;

/// <summary>
/// Builds a coroutine that lasts a given number of frames. Another coroutine can yield the result
/// to wait that long.
/// </summary>
public class WaitFor
{
    private class WaitForFrames : IEnumerator
    {
        private int frames;
        private int currentFrame = 0;

        public WaitForFrames(int frames)
        {
            this.frames = frames;
        }

        public object Current
        {
            get { return currentFrame; }
        }

        public void Reset()
        {
            currentFrame = 0;
        }

        public bool MoveNext()
        {            
            // Returns true frames times. For 3, it is true at counts 0, 1 and 2 and false at 3,
            // and Unity waits one frame per true.
            return currentFrame++ < frames;
        }
    }

    public static Coroutine Frames(int frames)
    {
        // Runs on the scene-bound proxy host, so a scene change or StopAll ends the wait.
        return CoroutineProxy.Start(new WaitForFrames(frames));
    }

}
