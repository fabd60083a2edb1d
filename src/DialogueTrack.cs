/*
 * A Timeline track for DialogueClip assets whose mixer creation also prepares the clip data. It
 * sorts the clips by start time and clears HasNextClipImmediately on each one. It then sets the
 * flag on a clip whose end meets the next clip's start when both share speaker and portrait side.
 * Finally it gives every DialogueClip its TimelineClip and a context of timeline name, track name
 * and index, then returns a DialogueTrackMixerBehaviour playable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.945098042f, 0.9764706f, 0.3882353f)]
[TrackClipType(typeof(DialogueClip))]
public class DialogueTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        var timelineClips = GetClips().ToList();

        if (timelineClips.Count > 1)
        {
            // 클립을 시간순으로 정렬 (Start time 기준)
            List<TimelineClip> sortedClips = timelineClips.OrderBy(c => c.start).ToList();
            foreach (TimelineClip timelineClip in sortedClips)
            {
                if (timelineClip.asset is DialogueClip dialogueClip)
                {
                    dialogueClip.DialogueData.HasNextClipImmediately = false; // 다음 클립과 붙어있지 않으면 false로 초기화
                }
            }

            for (int i = 0; i < sortedClips.Count - 1; i++)
            {
                var current = sortedClips[i];
                var next = sortedClips[i + 1];

                // Ends and starts are compared as floats with Approximately, so only tiny rounding
                // differences count as touching. A gap of 0.1 s does not count.
                float currentEnd = (float)current.end;
                float nextStart = (float)next.start;

                // 시간상 완전히 붙어있는지 확인
                if (Mathf.Approximately(currentEnd, nextStart))
                {
                    var dialogueClip = current.asset as DialogueClip;
                    var nextDialogueClip = next.asset as DialogueClip;

                    var clipData = dialogueClip.DialogueData;
                    var nextClipData = nextDialogueClip.DialogueData;

                    // clip 정보가 같으면 next line 으로 표시
                    if (dialogueClip != null && clipData.RightPortrait == nextClipData.RightPortrait &&
                        clipData.SpeakerID == nextClipData.SpeakerID)
                    {
                        // DialogueUIManager.End reads this flag to keep the speaker's bubble open
                        // for the following clip.
                        dialogueClip.DialogueData.HasNextClipImmediately = true;
                    }
                }
            }
        }
        else if (timelineClips.Count == 1)
        {
            // 클립이 하나뿐인 경우에도 명시적으로 false 설정
            if (timelineClips[0].asset is DialogueClip singleDialogueClip)
            {
                singleDialogueClip.DialogueData.HasNextClipImmediately = false;
            }
        }

        // Spaces are removed from both names before they go into the context.
        string _timelineName = timelineAsset != null ? timelineAsset.name.Replace(" ", "") : string.Empty;
        string trackName = name.Replace(" ", "");
        int index = 0;

        // The index counts clips in GetClips order, not in sorted order, and it advances even past
        // clips that are not DialogueClip.
        foreach (var timelineClip in GetClips())
        {
            if (timelineClip.asset is DialogueClip _dialogueClip)
            {
                _dialogueClip.clip = timelineClip;
                _dialogueClip.DialogueData.SetContext(_timelineName, trackName, index);
            }

            index++;
        }

        return ScriptPlayable<DialogueTrackMixerBehaviour>.Create(graph, inputCount);
    }
}
