/*
 * Per-clip behaviour that makes the track's bound virtual camera the live one while the playhead
 * is inside the clip, by activating and deactivating GameObjects. When the graph starts it
 * remembers the camera that is active on the main CinemachineBrain. ProcessFrame switches to the
 * clip camera on entry and back to the remembered camera on exit. OnBehaviourPause covers an exit
 * that no processed frame observed, and OnGraphStop restores the remembered camera without any
 * further check.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;

public class CinemachineSwitchCameraPlayableBehaviour : PlayableBehaviour
{
    private CinemachineVirtualCameraBase _initialCam;
    private CinemachineVirtualCameraBase _clipCam;
    
    private bool _isActive;

    public override void OnGraphStart(Playable playable)
    {
        var brain = Camera.main ? Camera.main.GetComponent<CinemachineBrain>() : null;
        if (brain != null)
            _initialCam = brain.ActiveVirtualCamera as CinemachineVirtualCameraBase;
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        var cam = playerData as CinemachineVirtualCameraBase;
        if (cam == null)
            return;

        var time = (float)playable.GetTime();
        var duration = (float)playable.GetDuration();

        // The active window leaves out time 0 and the last 0.016 s (about one 60 fps frame), so
        // for a 2 s clip the camera is on for 0 < t <= 1.984.
        var shouldBeActive = time > 0f && time <= (duration - 0.016f);

        // Cameras are toggled only on a transition, not on every frame; _isActive carries the
        // state from the previous call.
        if (!_isActive && shouldBeActive)
        {
            _clipCam = cam;

            if (_initialCam != null && _initialCam != _clipCam)
                _initialCam.gameObject.SetActive(false);

            _clipCam.gameObject.SetActive(true);
        }
        else if (_isActive && !shouldBeActive)
        {
            if (_clipCam != null && _clipCam != _initialCam)
                _clipCam.gameObject.SetActive(false);
            
            if (_initialCam != null)
                _initialCam.gameObject.SetActive(true);
        }
        
        _isActive = shouldBeActive;
    }

    /// <summary>
    /// Restores when the playhead leaves the end of the clip, since at low frame rates no processed
    /// frame may fall in the final window.
    /// </summary>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        // Mid-clip pauses are skipped: at time 1.0 with a delta of 0.02 on a 2.0 s clip, 1.02 <
        // 2.0, so nothing changes. Only a pause where one more step reaches the end restores the
        // cameras.
        if (!_isActive || playable.GetTime() + info.deltaTime < playable.GetDuration())
            return;

        if (_clipCam != null && _clipCam != _initialCam)
            _clipCam.gameObject.SetActive(false);

        if (_initialCam != null)
            _initialCam.gameObject.SetActive(true);

        _isActive = false;
    }

    /// <summary>
    /// Runs whether or not _isActive is set, so stopping the graph while the clip is live still
    /// brings back the starting camera.
    /// </summary>
    public override void OnGraphStop(Playable playable)
    {
        if (_clipCam != null && _clipCam != _initialCam)
            _clipCam.gameObject.SetActive(false);

        if (_initialCam != null)
            _initialCam.gameObject.SetActive(true);
    }
}
