/*
 * Pairs an FMOD event with an enum sound type that each subclass supplies.
 */
using FMODUnity;
using System;

public abstract class BaseSoundInfo
{
    public EventReference eventReference;
    public abstract Enum SoundType { get; }
}
