/// <summary>
/// The kind of buff a buffing enemy gives.
/// </summary>
public enum EnemyBuffType
{
}
