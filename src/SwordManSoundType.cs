/// <summary>
/// Sound cues for the sword enemy's attacks, its chase run, and steam.
/// </summary>
public enum SwordManSoundType
{
    Attack0,
    Attack1,
    Attack2,
    AttackVoice2,
    ChaseRun,
    AttackSteam
}
