/*
 * Changes Unity's global time scale across a timeline clip, blending linearly from StartScale to
 * EndScale, and sets it back to 1 when the clip stops playing.
 */
using UnityEngine;
using UnityEngine.Playables;

public class GlobalTimeScaleBehaviour : PlayableBehaviour
{
    public float StartScale;
    public float EndScale;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        double clipDuration = playable.GetDuration();
        double elapsedTime = playable.GetTime();
        if (elapsedTime > 0)
        {
            // Halfway through a clip going from 1 to 0.2 the weight is 0.5, giving a scale of 0.6.
            float weight = (float)(elapsedTime / clipDuration);
            Time.timeScale = Mathf.Lerp(StartScale, EndScale, weight);
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        Time.timeScale = 1f;
    }
}
