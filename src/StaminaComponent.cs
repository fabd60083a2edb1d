using System;

/// <summary>
/// What a shuriken dash onto this enemy costs the player in stamina.
/// </summary>
[Serializable]
public class StaminaComponent
{
    public float StaminaCost { get; private set; }

    public void SetStaminaCost(float staminaCost)
    {
        StaminaCost = staminaCost;
    }
}
