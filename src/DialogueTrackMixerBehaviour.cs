/*
 * Mixer for DialogueTrack that ends dialogue clips after playback has passed them. When the graph
 * starts at time zero, it resets every input clip's behaviour. Each frame it looks for inputs with
 * zero weight whose clip is not ended and is still held by the DialogueManager. It ends such a
 * clip once the director time is past both the clip's end and its start plus calculated duration,
 * and only while no other input has weight.
 */
using UnityEngine.Playables;

public class DialogueTrackMixerBehaviour : ControlTrackPlayableBehaviour
{
    public override void OnResetBehaviour(Playable playable)
    {
        ((ScriptPlayable<DialogueClipBehaviour>)playable).GetBehaviour().ResetDialogue();
    }

    public override void OnGraphStart(Playable playable)
    {
        var director = playable.GetGraph().GetResolver() as PlayableDirector;
        // Only a start at time zero resets the clips; starting or resuming mid-timeline keeps
        // their state.
        if (director != null && director.time == 0)
        {
            int inputCount = playable.GetInputCount();

            for (int i = 0; i < inputCount; i++)
            {
                var input = playable.GetInput(i);
                OnResetBehaviour(input);
            }

            lastContactPlayable = Playable.Null;
        }

        base.OnGraphStart(playable);
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);

        if (Singleton<GameManager>.Instance == null)
            return;

        var dialogueManager = Singleton<GameManager>.Instance.DialogueManager;
        if (dialogueManager == null)
            return;

        var director = playable.GetGraph().GetResolver() as PlayableDirector;
        if (director == null)
            return;

        float currentTime = (float)director.time;
        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            // 각 클립별 블렌딩값 확인
            float weight = playable.GetInputWeight(i);

            // 클립의 Behaviour를 가져옴
            var inputPlayable = (ScriptPlayable<DialogueClipBehaviour>)playable.GetInput(i);
            DialogueClipBehaviour behaviour = inputPlayable.GetBehaviour();

            if (weight <= 0 && behaviour.IsEnd == false && dialogueManager.HasDialogueClip(behaviour))
            {
                float calculatedDuration = behaviour.DialogueData.GetCalculatedDuration();
                // Dialogue can outlast its clip on the timeline. For example, start 2, end 5 and a
                // calculated duration of 4 give an endTime of 6, so the clip ends only after time
                // 6.
                float endTime = UnityEngine.Mathf.Max(behaviour.EndTime, behaviour.StartTime + calculatedDuration);

                if (currentTime > endTime)
                {
                    // While any other input has weight, the finished clip is kept and checked
                    // again on later frames.
                    bool hasOtherActiveClip = false;
                    // 현재 인덱스를 제외하고 Weight가 0보다 큰 클립이 있는지 확인
                    for (int j = 0; j < inputCount; j++)
                    {
                        if (i != j && playable.GetInputWeight(j) > 0)
                        {
                            hasOtherActiveClip = true;
                            break;
                        }
                    }

                    if (!hasOtherActiveClip)
                    {
                        UnityEngine.Debug.Log("Dialogue End");
                        // If a newer clip of the same speaker is on top, this call does nothing,
                        // and the check repeats on following frames.
                        dialogueManager.EndDialogue(behaviour);
                    }
                }
            }
        }
    }
}
