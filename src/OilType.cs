/// <summary>
/// Three oil kinds with fixed values: dead, hit and shuriken.
/// </summary>
public enum OilType
{
    Dead = 0,
    Hit = 1,
    Shuriken = 2
}
