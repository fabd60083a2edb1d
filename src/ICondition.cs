using System;

/// <summary>
/// A tutorial condition: Begin starts listening, Completed reports the condition's ID once it is
/// met, Reset re-arms it and Dispose stops listening.
/// </summary>
public interface ICondition
{
    event Action<string> Completed;
    void Begin();
    void Reset();
    void Dispose();
}
