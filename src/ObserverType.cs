/*
 * Observer targets as single distinct bits, so several can be combined into one mask.
 */
using System;

[Flags]
public enum ObserverType
{
    PlayerMoneyUI       = 1 << 0,
    PlayerHealthUI      = 1 << 1,
    PlayerShurikenUI    = 1 << 2,
    PlayerLoadoutUI     = 1 << 3,
    Default             = 1 << 4,
    ResetKeySettings    = 1 << 5,
    UpdateKeySettings   = 1 << 6,
}
