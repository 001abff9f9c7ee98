/// <summary>
/// Knockout rounds after None (0), so Final is 1 and PreQuarter 4.
/// </summary>
public enum TournamentStages
{
    None,
    Final,
    SemiFinal,
    QuarterFinal,
    PreQuarter
}
