/*
 * Timeline clip asset that turns its serialized DialogueData into a DialogueClipBehaviour each
 * time the graph is built. Before handing the data over, it gives it the timeline name, track name
 * and the clip's position on its track, from which the data builds the localization keys for the
 * speaker name and line. It also resizes the clip from the data's Duration and passes the clip's
 * start and end times to the behaviour.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class DialogueClip : PlayableAsset, ITimelineClipAsset
{
    public TimelineClip clip { get; set; }

    [SerializeField]
    public DialogueData DialogueData = new DialogueData();

    public ClipCaps clipCaps => ClipCaps.Blending;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        ScriptPlayable<DialogueClipBehaviour> scriptPlayable = ScriptPlayable<DialogueClipBehaviour>.Create(graph);
        DialogueClipBehaviour newDialogueClipBehaviour = scriptPlayable.GetBehaviour();
        
        // Timeline 에셋 이름과 Track 이름사 클립 위치로 Dialogue 키 생성
        if (clip != null)
        {
            TrackAsset track = clip.GetParentTrack();
            if (track != null)
            {
                TimelineAsset timeline = track.timelineAsset;
                if (timeline != null)
                {
                    // Timeline과 Track 이름에서 공백 제거
                    string timelineName = timeline.name.Replace(" ", "");
                    string trackName = track.name.Replace(" ", "");
                    
                    // Track 내에서 클립의 인덱스 찾기
                    int clipIndex = -1;
                    // The index is the clip's position in the track's clip order, matched by
                    // reference; if the clip is not found it stays -1, and DialogueData then
                    // returns an empty name and line.
                    var clips = track.GetClips();
                    int currentIndex = 0;
                    foreach (var c in clips)
                    {
                        if (c == clip)
                        {
                            clipIndex = currentIndex;
                            break;
                        }
                        currentIndex++;
                    }
                    
                    // DialogueData에 컨텍스트 설정 (GetName/GetDialogue에서 동적으로 키 생성)
                    this.DialogueData.SetContext(timelineName, trackName, clipIndex);
                }
            }
        }
        
        // Durations under half a second are raised, so a Duration of 0 gives a 0.5 second clip.
        clip.duration = Mathf.Max(DialogueData.Duration, 0.5f);
        newDialogueClipBehaviour.StartTime = (float)clip.start;
        newDialogueClipBehaviour.EndTime = (float)clip.end;
        newDialogueClipBehaviour.IsEnd = false;
        newDialogueClipBehaviour.DialogueData = DialogueData;
        
        return scriptPlayable;
    }
}
