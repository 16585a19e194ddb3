/// <summary>
/// Whether the menu's intro has played. It lasts while the game runs, so a later visit to the
/// menu skips the intro.
/// </summary>
public static class Menu
{
	public static bool introPlayed;
}
