/// <summary>
/// The scoring rules a game can use: standard, Vegas or cumulative Vegas.
/// </summary>
public enum ScoringMethod
{
    STANDARD,
    VEGAS,
    VEGAS_CUMULATIVE
}
