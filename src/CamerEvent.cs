/*
 * Runs a callback once the shared camera reports the Play status, optionally after a delay. If the
 * camera is not already playing, the class subscribes to the "CameraStatus" event and then fires
 * "Play". It waits for the status event to carry Play, and only then removes its listener and runs
 * the stored callback. A delay routes the same check through a coroutine on the scene-bound
 * coroutine host.
 */
using MilkDrop;
using UnityEngine;
using UnityEngine.Events;

public class CamerEvent
{
    private float _delay;
    private UnityAction _cb;

    public CamerEvent(float delay=0)
    {
        _delay = delay;
    }

    public void CamerToPlay(UnityAction cb)
    {
        // One stored callback per instance, so a second call before the camera reaches Play
        // replaces the first callback.
        _cb = cb;

        if (_delay <= 0)
        {
            if (Global.camera.status != CameraStatus.Play)
            {
                // The listener is added before "Play" is invoked because EventCenter dispatches
                // synchronously, and a status change raised inside that call would otherwise be
                // missed.
                EventCenter.AddListener("CameraStatus", CamerToPlayCallback);
                EventCenter.Invoke("Play");
            }
            else
            {
                _cb();
            }
        }
        else
        {
            CoroutineProxy.Start(_CamerMoveMent("Play"));
        }
    }

    private System.Collections.IEnumerator _CamerMoveMent(string evtName)
    {
        yield return new WaitForSeconds(_delay);

        if (Global.camera.status != CameraStatus.Play)
        {
            EventCenter.AddListener("CameraStatus", CamerToPlayCallback);
            EventCenter.Invoke(evtName);
        }
        else
        {
            _cb();
        }
    }

    public void CamerToPlayCallback(object o)
    {
        // The payload is unboxed as an int before the cast, so a status sent with any other boxed
        // type throws here.
        var status = (CameraStatus)(int)o;

        if (status == CameraStatus.Play)
        {
            EventCenter.RemoveListener("CameraStatus", CamerToPlayCallback);
            _cb();
        }
    }
}
