/// <summary>
/// Obstacles laid on the stage; Scoreboard keeps the active ones as flags.
/// </summary>
[System.FlagsAttribute]
public enum Obstacle
{
    Lock = 1,
    Blind = 2,
}
