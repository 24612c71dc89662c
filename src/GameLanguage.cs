/// <summary>
/// GameSettingsController saves (int) of these in PlayerPrefs.
/// </summary>
public enum GameLanguage
{
    Russian = 1,
    English = 2
}
