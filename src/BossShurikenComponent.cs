/// <summary>
/// The boss's shuriken component, made from the one the boss was set up with.
/// </summary>
public class BossShurikenComponent : ShurikenComponent
{
    public BossShurikenComponent(ShurikenComponent source) : base(source)
    {
    }
}
