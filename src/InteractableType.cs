/*
 * Bit flags naming the attacks an interactable reacts to; members combine with bitwise OR.
 */
using System;

[Flags]
public enum InteractableType
{
    None = 0,
    AffectedByDash = 1 << 1,     // 2
    AffectedByAttack = 1 << 2,   // 4
    AffectedByStrongAttack = 1 << 3, // 8
    AffectedByShurikenDash = 1 << 6, // 64
    AffectedByWeakPoint = 1 << 4,    // 16  (슈리켄 강공, 대쉬 공격)
}
