/*
 * After each scene change, creates a Cinemachine target group and a camera target placed at the
 * player's current position. Both are parented under this object's parent, and nothing is created
 * while either reference is already set.
 */
using Cinemachine;
using UnityEngine;

public class CameraFixTargetTriggerManager : Singleton<CameraFixTargetTriggerManager>
{
    public CinemachineTargetGroup targetGroup;
    public Transform target;
    public GameObject cameraTarget;


    private void OnEnable()
    {
        // Listener is added on every enable and removed on disable.
        GameManager.Instance.SceneTranslationManager.OnAfterSceneChanged.AddListener(OnAfterSceneChanged);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.Instance.SceneTranslationManager.OnAfterSceneChanged.RemoveListener(OnAfterSceneChanged);
    }

    void OnAfterSceneChanged(SceneRoot currentRoot)
    {
        // Unity's null check also treats destroyed objects as null, so the pair is rebuilt only
        // once both are gone or unassigned.
        if (targetGroup != null || cameraTarget != null)
        {
            return;
        }

        // 새로운 타겟 그룹 생성
        targetGroup = new GameObject("TargetGroupForCamFixTargetTrigger").AddComponent<CinemachineTargetGroup>();
        // Parenting to this object's parent, not to this object, makes both siblings of the
        // manager.
        targetGroup.transform.SetParent(transform.parent);


        // 카메라 타겟 생성
        cameraTarget = new GameObject("CameraTarget")
        {
            transform =
            {
                position = GameManager.Instance.PlayerStateMachine.transform.position
            }
        };
        cameraTarget.transform.SetParent(transform.parent);
    }
    
}
