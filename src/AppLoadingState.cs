/// <summary>
/// Three loading states, NoState to M_CreatingQuickGame, valued 0 to 2.
/// </summary>
public enum AppLoadingState
{
    NoState,
    LoadingGame,
    M_CreatingQuickGame
}
