/*
 * Editor-creatable asset holding two attack-info sets, one for the normal attack and one for the
 * strong attack.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerAttackProfile", menuName = "Player/PlayerAttackProfile", order = 2)]
[System.Serializable]
public class PlayerAttackProfile : ScriptableObject
{
    public PlayerAttackInfos AttackInfo = new PlayerAttackInfos();
    public PlayerAttackInfos StrongAttackInfo = new PlayerAttackInfos();
}
