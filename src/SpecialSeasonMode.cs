/// <summary>
/// The special season a level is played in. None is the ordinary game (the files that called it
/// SpecialMode.Simple, GameMode.Normal or SpecialModes.NONE mean this value).
/// </summary>
public enum SpecialSeasonMode
{
    None,
    March2016,
    Lily2016
}
