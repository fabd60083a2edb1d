/*
 * Unlocks one player skill from a timeline by setting the matching runtime flag on the player
 * state machine, then saves the player entity's data through SaveInGameDataPartial. Only the two
 * listed skills are handled; any other enum value throws before anything is saved.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerDataInjectCommand", menuName = "ScriptableObj/Timeline/Commands/PlayerDataInjectCommand", order = 1)]
public class PlayerDataInjectCommand : Command
{
    private enum SkillType
    {
        ThrowShuriken,
        StrongAttack
    }
    
    [SerializeField] private SkillType skillType;
    
    public override void Execute<T>(T type)
    {
        var player = Singleton<GameManager>.Instance.PlayerStateMachine;

        switch (skillType)
        {
            case SkillType.ThrowShuriken:
                player.PlayerRunTimeData.CanThrowShuriken = true;
                break;
            case SkillType.StrongAttack:
                player.PlayerRunTimeData.CanStrongAttack = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        Singleton<GameManager>.Instance.DataManager.SaveInGameDataPartial(player.Entity.SaveData());
    }
}
