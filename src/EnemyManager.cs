/// <summary>
/// Holds the rules that enemies share.
/// </summary>
public class EnemyManager
{
    private GameManager gameManager;

    public RangedPositioningRule RangedPositioningRule { get; private set; } = new RangedPositioningRule();

    public void Initialize(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }
}
