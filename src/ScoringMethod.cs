/// <summary>
/// Scoring modes, numbered zero to two: standard, Vegas, and Vegas cumulative.
/// </summary>
public enum ScoringMethod
{
    STANDARD = 0,
    VEGAS = 1,
    VEGAS_CUMULATIVE = 2
}
