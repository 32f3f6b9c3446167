/// <summary>
/// 1 (Challenge) is the single-player mode MainController selects.
/// </summary>
public enum GameMode
{
    Racing,
    Challenge,
    TimeTrial,
    Practice,
    Race,
}
