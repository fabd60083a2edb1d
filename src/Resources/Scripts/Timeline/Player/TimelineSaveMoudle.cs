/*
 * Records a respawn checkpoint when a timeline finishes: it writes the root scene's name, the
 * spawn point's position and a facing value into the out-game data, then saves that data.
 */
using EditorAttributes;
using UnityEngine;

namespace Resources.Scripts.Timeline.Player
{
    public class TimelineSaveMoudle : MonoBehaviour
    {
        [FoldoutGroup("설정")]
        [SerializeField] private Transform spawnPoint;

        private void Awake()
        {
            var timelineModule = GetComponent<TimelineModulePlayer>();
            if (timelineModule != null)
            {
                timelineModule.OnTimelineCompleteEvent.AddListener(SaveSpawnPoint);
            }
        }

        public void SaveSpawnPoint()
        {
            // The hierarchy's root must carry a SceneRoot and spawnPoint must be assigned, as both
            // are dereferenced without checks.
            var sceneRoot = transform.root.GetComponent<SceneRoot>();
            var gm = Singleton<GameManager>.Instance;
            var data = Singleton<GameManager>.Instance.DataManager.OutGameData;
            
            data.CurrentSceneName = sceneRoot.SceneReferenceData.SceneReference.Name;
            data.SpawnPoint = spawnPoint.position;
            data.PlayerDirectionX = 1f;
            gm.DataManager.SaveOutGameData();
        }
    }
}
