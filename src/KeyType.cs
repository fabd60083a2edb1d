/*
 * Input actions that can be bound to keys; End equals the count before it, 17.
 */
using System;

[Serializable]
public enum KeyType
{
    Move,
    Jump,
    Attack,
    Throw,
    Dash,
    Skill,
    Skill2,
    Skill3,
    AirShuriken,
    Sit,
    Interactive,
    Menu,
    Refund,
    RefundCancel,
    RightStick,
    MultipleThrow,
    ShurikenClear,
    End,
}
