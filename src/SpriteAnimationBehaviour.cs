/*
 * Per-clip holder of animation data and a target renderer, which SpriteTrackMixerBehaviour reads
 * to draw frames.
 */
using UnityEngine;
using UnityEngine.Playables;

public class SpriteAnimationBehaviour : PlayableBehaviour
{
    public SpriteAnimationData SpriteAnimationData;
    public SpriteRenderer SpriteRenderer;

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        base.OnBehaviourPlay(playable, info);
    }
}
