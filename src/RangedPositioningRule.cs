/// <summary>
/// Shared positioning rule that ranged enemies run as they get ready to shoot. Its callers read
/// nothing back from it, and no rule data exists in the game for it to apply, so it changes nothing.
/// </summary>
public class RangedPositioningRule
{
    public void Execute(GameManager gameManager)
    {
    }
}
