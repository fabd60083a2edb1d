/*
 * Editor-created asset of test switches; the two auto-properties are not serialized by Unity, so
 * they are neither shown nor saved.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayModeTestTool", menuName = "Tools/Play Mode Test Tool")]
public class PlayModeTestTool : ScriptableObject
{
    public bool IsPlayerInvincible;
    public bool IsStaminaInfinite { get; set; }
    public bool IsShurikenUnlocked;
    public bool IsStrongAttackUnlocked;
    public bool IsStoryMode { get; set; }
}
