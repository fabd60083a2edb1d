/*
 * Base mixer behaviour that picks the clip currently driving a track. The first input with a
 * positive weight wins, and OnResetBehaviour is called for each zero-weight input checked before
 * it. The winner is stored in lastContactPlayable, so subclasses can keep using the last clip
 * after the playhead leaves every clip.
 */
using UnityEngine.Playables;

public class ControlTrackPlayableBehaviour : PlayableBehaviour
{
    protected Playable lastContactPlayable = Playable.Null;
    
    //여러 Clip과 Weight를 계산하여 현재 Playable에 접촉한 Clip을 찾기
    public bool GetContactPlayable(Playable playable, out Playable contactPlayable)
    {
        int numInputs = playable.GetInputCount();

        // 실행 중인 클립(가중치가 큰거) 뽑기
        for (int i = 0; i < numInputs; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            Playable clipPlayable = playable.GetInput(i);

            // Only inputs before the first weighted one get reset; the loop returns at the winner
            // and never visits later inputs.
            if (inputWeight <= 0)
            {
                OnResetBehaviour(clipPlayable);
                continue;
            }
            
            lastContactPlayable = clipPlayable;
            contactPlayable = clipPlayable;
            return true;
        }

        contactPlayable = Playable.Null;
        return false;
    }

    public virtual void OnResetBehaviour(Playable playable)
    {
        
    }
}
