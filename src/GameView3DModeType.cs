/// <summary>
/// The two 3D view modes, Control and Spectator, valued 0–1.
/// </summary>
public enum GameView3DModeType
{
    Control,
    Spectator
}
