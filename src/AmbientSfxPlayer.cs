/*
 * Plays a looping FMOD sound through the shared FmodSfxPool while a watched animator is showing
 * one named clip. The sound is handed back to the pool, by this transform, when the component is
 * disabled.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class AmbientSfxPlayer : MonoBehaviour
{
    [FoldoutGroup("설정 값")]
    [SerializeField] private List<float> index = new List<float>();

    [FoldoutGroup("설정 값")]
    [SerializeField] private EventReference eventInstance;
    
    [FoldoutGroup("설정 값")]
    [SerializeField] private string aniName;
    
    [FoldoutGroup("레퍼런스")]
    [SerializeField] private Animator animator;
    
    private AnimatorClipInfo[] clipInfo;
    
    private void Start()
    {
        // Clip info is read at start and refreshed every frame in Update.
        clipInfo = animator.GetCurrentAnimatorClipInfo(0);
    }
    
    private void Update()
    {
        clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        // Each frame only the first clip on layer 0 is checked. No clip, a different clip name or
        // an inactive animator object means no sound is requested that frame.
        if (clipInfo.Length <= 0 || clipInfo[0].clip.name != aniName || !animator.gameObject.activeInHierarchy) return;

        Singleton<FmodSfxPool>.Instance.PlayLoopSound(animator, index, eventInstance, transform);
    }

    private void OnDisable()
    {
        // The same transform passed to PlayLoopSound in Update is used here to hand the sound
        // back.
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform);
    }
}
