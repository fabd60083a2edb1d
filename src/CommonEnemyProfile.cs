/*
 * Holds tuning values shared by common enemies as an editor-created asset; the fields are plain
 * data grouped under inspector headers and carry no logic, so any range or unit rule lives with
 * the code that reads them.
 */
using Rito.InspectorAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "CommonEnemyScriptableObject", menuName = "Enemy/Common/EnemyScriptableObject", order = 3)]
public class CommonEnemyProfile : ScriptableObject
{
    [Header("스턴 오브젝트 관련")]
    public float StunGlow;
    public float BlinkInterval;

    [Header("약점노출 마우스 호버링")]
    [Space(15)]
    public float OutLineSpeed;

    [Header("hit effect 관련")]
    [Space(15)]
    public float ShurikenDashHitEffectTime;
    public float ShurikenDashHitEffectBrightness;
    public float AttackHitEffectTime;
    public float AttackHitEffectBrightness;
    public float ShurikenStuckEffectTime;
    public float ShurikenStuckEffectBrightness;

    [Header("스태미나 코스트")]
    [Space(15)]
    public float StaminaCost;
}
