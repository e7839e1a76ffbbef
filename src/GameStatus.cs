/// <summary>
/// The race scene's values of GameManager.Current.gameStatus. MainMenu is 0, the title screen
/// waiting for a button, and ShowingResults is 5, the value GameUI sets when the results are up.
/// </summary>
public static class GameStatus
{
	public const int MainMenu = 0;
	public const int Loading = 1;
	public const int Race = 2;
	public const int PauseMenu = 3;
	public const int SelectingTracks = 4;
	public const int ShowingResults = 5;
	public const int GiveUp = 6;
	public const int ConfirmGiveUp = 7;
	public const int QuitGame = 8;
}
