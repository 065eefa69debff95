/// <summary>
/// Keys of the achievement data store, temporary and persistent.
/// </summary>
public enum AchievementKeys
{
    Example,
    Kill,
    Multikill,
    Kingslayer,
    SecondsOutsideZone,
    GameScore,
    PacificScore
}
