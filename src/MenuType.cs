/// <summary>
/// Names the menu screens, from the main menu to the in-game screen.
/// </summary>
public enum MenuType
{
    Main,
    Options,
    Achievements,
    GroupSelection,
    TrackSelection,
    Ingame,
}
