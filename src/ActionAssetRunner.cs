/*
 * Runs one configured action from a Unity component whenever ExecuteAction is called.
 * ExecuteAction gets the action from GetTargetAction, logs a warning and stops if there is none,
 * and otherwise passes it to ExecuteActionInternal. ExecuteActionInternal switches on the action
 * type, decodes that type's JSON arguments with JsonUtility and applies them to objects reached
 * through GameManager.Instance: an enemy's state pattern, an enemy's invincibility flag, or a
 * field of the player's runtime data. Notice and pop-up actions only log a warning here.
 */
using System;
using VelvaBex.RunTime;
using Enemy.State;
using UnityEngine;

/// <summary>
/// MonoBehaviour wrapper for ActionAsset execution
/// Unity 컴포넌트에서 ActionAsset을 실행할 수 있도록 지원
/// </summary>
public class ActionAssetRunner : MonoBehaviour
{
    /// <summary>
    /// When both assets are assigned, the SimpleActionAsset wins; actionAsset is used only while
    /// simpleActionAsset is null.
    /// </summary>
    [Header("ActionAsset 설정 (둘 중 하나만 사용)")] 
    [Tooltip("직접 ActionAsset 데이터를 입력")]
    [SerializeField] private ActionAsset actionAsset;
    [Tooltip("SimpleActionAsset ScriptableObject 사용")] 
    [SerializeField]
    private SimpleActionAsset simpleActionAsset;

    [Header("실행 옵션")]
    [SerializeField] private bool executeOnStart = false;
    [SerializeField] private bool executeOnEnable = false;

    /// <summary>
    /// 설정된 ActionAsset을 실행
    /// UnityEvent에서 직접 호출 가능
    /// </summary>
    public void ExecuteAction()
    {
        ActionAsset targetActionAsset = GetTargetAction();
        if (targetActionAsset == null)
        {
            Debug.LogWarning($"[ActionAssetRunner] ActionAsset이 할당되지 않았습니다: {gameObject.name}");
            return;
        }
        
        ExecuteActionInternal(targetActionAsset);
    }
    
    /// <summary>
    /// 실행할 ActionAsset 가져오기
    /// </summary>
    private ActionAsset GetTargetAction()
    {
        // ToActionAsset runs on every call, and its result is not stored here.
        if (simpleActionAsset != null)
        {
            return simpleActionAsset.ToActionAsset();
        }
        
        return actionAsset;
    }
    
    /// <summary>
    /// 실제 ActionAsset 실행 로직
    /// </summary>
    private void ExecuteActionInternal(ActionAsset action)
    {
        // Each branch parses action.JsonArgs into its own config type, and a branch that finds no
        // target logs a warning and changes nothing.
        switch (action.Type)
        {
            case ActionType.ShowNotice:
                Debug.LogWarning("[ActionAssetRunner] ShowNotice는 TutorialHub에서만 실행 가능합니다.");
                break;
                
            case ActionType.ShowPopUp:
                Debug.LogWarning("[ActionAssetRunner] ShowPopUp은 TutorialHub에서만 실행 가능합니다.");
                break;
                
            case ActionType.StateInject:
                StateInjectConfig injectConfig = JsonUtility.FromJson<StateInjectConfig>(action.JsonArgs);
                
                // The 'as' cast yields null both when no entity has TargetID and when the entity
                // is not an EnemyInGameEntity, and both cases go to the warning below.
                EnemyInGameEntity targetEntity = GameManager.Instance.GetEntity(injectConfig.TargetID) as EnemyInGameEntity;
                
                if (targetEntity != null)
                {
                    // Enum.Parse here is case-sensitive and throws ArgumentException when
                    // StateName names no EnemyStateType member, which ends the call.
                    EnemyStateType stateType = (EnemyStateType)Enum.Parse(typeof(EnemyStateType), injectConfig.StateName);
                    
                    var pattern = targetEntity.EnemyStateMachine.GetState(stateType).Pattern;
                    // No state changes right away: the code adds a handler that stops every
                    // coroutine on the state machine's Runner and returns null whenever the
                    // target's stateType state is entered. Each StateInject run adds one more
                    // handler.
                    pattern.EnterEvent+= s =>
                    {
                        s.StateMachine.Runner.StopAllCoroutines();
                        return null;
                    };
                    
                    Debug.Log($"[ActionAssetRunner] StateInject 실행: {injectConfig.TargetID} → {injectConfig.StateName}");
                }
                else
                {
                    Debug.LogWarning($"[ActionAssetRunner] StateInject 대상을 찾을 수 없습니다: {injectConfig.TargetID}");
                }
                break;
                
            case ActionType.InvincibleEntity:
                InvincibleEntityConfig invincibleConfig = JsonUtility.FromJson<InvincibleEntityConfig>(action.JsonArgs);
                
                EnemyInGameEntity invincibleTarget = GameManager.Instance.GetEntity(invincibleConfig.TargetID) as EnemyInGameEntity;

                if (invincibleTarget != null)
                {
                    // Invincible is applied as given, so a false value also clears invincibility.
                    invincibleTarget.EnemyStateMachine.Entity.IsInvincible = invincibleConfig.Invincible;
                    Debug.Log($"[ActionAssetRunner] InvincibleEntity 실행: {invincibleConfig.TargetID} → Invincible={invincibleConfig.Invincible}");
                }
                else
                {
                    Debug.LogWarning($"[ActionAssetRunner] InvincibleEntity 대상을 찾을 수 없습니다: {invincibleConfig.TargetID}");
                }
                break;
                
            case ActionType.PlayerDataInject:
                PlayerDataInjectConfig playerDataConfig = JsonUtility.FromJson<PlayerDataInjectConfig>(action.JsonArgs);
                
                PlayerStateMachine playerSM = GameManager.Instance.PlayerStateMachine;
                if (playerSM != null)
                {
                    PlayerRunTimeData runtimeData = playerSM.PlayerRunTimeData;
                    
                    // DataKey must match exactly, and values that fail to parse are dropped
                    // without any log.
                    switch (playerDataConfig.DataKey)
                    {
                        case "CanThrowShuriken":
                            // bool.TryParse accepts 'true' or 'false' in any letter case, so
                            // 'True' sets the flag while '1' leaves it unchanged.
                            if (bool.TryParse(playerDataConfig.DataValue, out bool boolValue))
                            {
                                runtimeData.CanThrowShuriken = boolValue;
                                // Only this key saves: right after the change, the player entity's
                                // SaveData result goes to SaveInGameDataPartial, while the Estus
                                // case updates runtime data only.
                                GameManager.Instance.DataManager.SaveInGameDataPartial(playerSM.Entity.SaveData());
                                Debug.Log($"[ActionAssetRunner] PlayerDataInject: CanThrowShuriken={boolValue}");
                            }
                            break;
                        case "Estus":
                            if (int.TryParse(playerDataConfig.DataValue, out int intValue))
                            {
                                runtimeData.Estus = intValue;
                                Debug.Log($"[ActionAssetRunner] PlayerDataInject: Estus={intValue}");
                            }
                            break;
                        default:
                            Debug.LogWarning($"[ActionAssetRunner] 지원하지 않는 PlayerData Key: {playerDataConfig.DataKey}");
                            break;
                    }
                }
                else
                {
                    Debug.LogWarning("[ActionAssetRunner] PlayerStateMachine을 찾을 수 없습니다.");
                }
                break;
                
            default:
                Debug.LogWarning($"[ActionAssetRunner] 지원하지 않는 ActionType: {action.Type}");
                break;
        }
    }
}
