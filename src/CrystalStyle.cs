/// <summary>
/// Two crystal looks; Standart is zero, so it is the default.
/// </summary>
public enum CrystalStyle
{
    Standart = 0,
    Advanced = 1
}
