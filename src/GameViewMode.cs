/// <summary>
/// Whether the game is viewed in 2D or 3D; View2D is default.
/// </summary>
public enum GameViewMode
{
    View2D,
    View3D
}
