/*
 * Keeps the player's sound, music, tips and language settings on a scene singleton, pushes them
 * into SoundManager and TooltipController, and stores them in PlayerPrefs. EnableController calls
 * Load. Load reads each stored key that exists, resolves the language (falling back to the system
 * language) and then applies everything through UpdateSettings. DisableController calls Save.
 * EnableSound and EnableMusic save only when a SoundManager exists, EnableTips always saves, and
 * SetLanguage and the volume setters never save. Language changes are broadcast through the static
 * OnUpdateGameLanguage event.
 */
using UnityEngine;
using System;

public class GameSettingsController : ControllerBase
{
    #region Fields

    /// <summary>
    /// Has no inspector default worth relying on, because Load sets it to true whenever the "Tips"
    /// key is absent.
    /// </summary>
    [SerializeField] private bool enableTips;
    [SerializeField] private GameLanguage language;
    [SerializeField] private bool enableSound = true;
    [SerializeField] private bool enableMusic = true;
    /// <summary>
    /// Volumes are kept as 0..100 integers and divided by 100f before reaching SoundManager, so 50
    /// becomes 0.5f; Range only constrains the inspector.
    /// </summary>
    [SerializeField, Range(0, 100)] private int soundVolume = 50;
    [SerializeField, Range(0, 100)] private int musicVolume = 50;

    #endregion

    #region AccessMethods

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it is null outside the object's lifetime.
    /// </summary>
    public static GameSettingsController Instance { get; protected set; }

    public bool SoundIsEnable()
    {
        return enableSound;
    }

    public bool MusicIsEnable()
    {
        return enableMusic;
    }

    public bool TipsIsEnable()
    {
        return enableTips;
    }

    public int SoundVolume()
    {
        return soundVolume;
    }

    public int MusicVolume()
    {
        return musicVolume;
    }

    public GameLanguage Language()
    {
        return language;
    }

    #endregion

    #region ChangeSettingsMethods

    /// <summary>
    /// Устанавливает язык игры.
    /// </summary>
    /// <param name="lang"></param>
    public void SetLanguage(GameLanguage lang)
    {
        // The new language is not saved here; it reaches PlayerPrefs only on the next Save.
        language = lang;

        Debug.Log("Language setted to: " + lang);

        // The event is raised only when at least one handler is subscribed.
        if (OnUpdateGameLanguage == null) return;
        OnUpdateGameLanguage();
    }

    /// <summary>
    /// Включает (выключает) эффекты.
    /// </summary>
    /// <param name="enable"></param>
    public void EnableSound(bool enable)
    {
        enableSound = enable;

        // Without a SoundManager this returns before Save, so the change lives only in memory
        // until some later Save.
        if (SoundManager.Instance == null) return;

        SoundManager.Instance.EnableSound(enableSound);

        Save();
    }

    public void EnableMusic(bool enable)
    {
        enableMusic = enable;

        if (SoundManager.Instance == null) return;

        SoundManager.Instance.EnableMusic(enableMusic);

        Save();
    }

    /// <summary>
    /// Включает (выключает) подсказки.
    /// </summary>
    /// <param name="enable"></param>
    public void EnableTips(bool enable)
    {
        enableTips = enable;

        if (enableTips)
        {
            Debug.Log("enablePopUps");
            // The tooltip call is skipped when no TooltipController exists, but Save below still
            // runs either way.
            if (TooltipController.Instance != null) TooltipController.Instance.EnableController();
        }
        else
        {
            Debug.Log("disablePopUps");
            if (TooltipController.Instance != null) TooltipController.Instance.DisableController();
        }

        Save();
    }

    /// <summary>
    /// Устанавливает громкость эффектов.
    /// </summary>
    /// <param name="volume"></param>
    public void SetSoundVolume(int volume)
    {
        // Not clamped and not saved; a later Save or DisableController persists it.
        soundVolume = volume;

        if (SoundManager.Instance == null) return;
        SoundManager.Instance.SetSoundVolume(soundVolume / 100f);
    }

    /// <summary>
    /// Устанавливает громкость музыки.
    /// </summary>
    /// <param name="volume"></param>
    public void SetMusicVolume(int volume)
    {
        musicVolume = volume;

        if (SoundManager.Instance == null) return;
        SoundManager.Instance.SetMusicVolume(musicVolume / 100f);
    }
    #endregion

    #region APIMethods
    /// <summary>
    /// Обновляет настройки игры.
    /// </summary>
    public void UpdateSettings()
    {
        // All settings, including the tooltip state, are applied only when a SoundManager exists;
        // otherwise the call does nothing.
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.EnableSound(enableSound);
            SoundManager.Instance.EnableMusic(enableMusic);

            SoundManager.Instance.SetSoundVolume(soundVolume / 100f);
            SoundManager.Instance.SetMusicVolume(musicVolume / 100f);

            if (enableTips)
            {
                if (TooltipController.Instance != null) TooltipController.Instance.EnableController();
            }
            else
            {
                if (TooltipController.Instance != null) TooltipController.Instance.DisableController();
            }
        }
    }

    private void UpdateLanguageBySystem()
    {
        // Every system language other than Russian maps to English.
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            SetLanguage(GameLanguage.Russian);
        }
        else
        {
            SetLanguage(GameLanguage.English);
        }
    }
    #endregion

    #region IOMethods
    public static event Action OnUpdateGameLanguage;
    /// <summary>
    /// Сохраняет настройки.
    /// </summary>
    public void Save()
    {
        // Booleans are stored as 1 or 0 and the language as its enum's integer; PlayerPrefs.Save
        // then flushes them to storage.
        PlayerPrefs.SetInt("Sound", enableSound ? 1 : 0);
        PlayerPrefs.SetInt("Music", enableMusic ? 1 : 0);
        PlayerPrefs.SetInt("Tips", enableTips ? 1 : 0);
        PlayerPrefs.SetInt("SoundVolume", soundVolume);
        PlayerPrefs.SetInt("MusicVolume", musicVolume);
        PlayerPrefs.SetInt("Language", (int)language);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Загружает настройки.
    /// </summary>
    public void Load()
    {
        // A missing key leaves the field at its current value, so first runs keep the inspector
        // defaults.
        if (PlayerPrefs.HasKey("Sound"))
        {
            enableSound = PlayerPrefs.GetInt("Sound") != 0;
        }

        if (PlayerPrefs.HasKey("Music"))
        {
            enableMusic = PlayerPrefs.GetInt("Music") != 0;
        }

        if (PlayerPrefs.HasKey("Tips"))
        {
            enableTips = PlayerPrefs.GetInt("Tips") != 0;
        }
        else
        {
            enableTips = true;
        }

        if (PlayerPrefs.HasKey("SoundVolume"))
        {
            soundVolume = PlayerPrefs.GetInt("SoundVolume");
        }

        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            musicVolume = PlayerPrefs.GetInt("MusicVolume");
        }

        if (PlayerPrefs.HasKey("Language"))
        {
            // Only the stored numbers 1 and 2 are recognised. Any other stored value re-detects
            // the language from the system, just as a missing key does.
            switch (PlayerPrefs.GetInt("Language"))
            {
                case 1:
                    SetLanguage(GameLanguage.Russian);
                    break;
                case 2:
                    SetLanguage(GameLanguage.English);
                    break;
                default:
                    UpdateLanguageBySystem();
                    break;
            }
        }
        else
        {
            UpdateLanguageBySystem();
        }

        // Pushes the freshly loaded values into the sound and tooltip controllers.
        UpdateSettings();
    }
    #endregion

    #region Constructors

    public GameSettingsController()
    {
    }

    #endregion

    #region UnityMethods
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // On a first game, tips are turned off when the object is destroyed, and EnableTips also
        // saves that choice before Instance is cleared.
        if(LocalPlayerData.IsFirstGame())
        {
            EnableTips(false);
        }

        Instance = null;
    }

    public override void EnableController()
    {
        // Stored settings are loaded and applied before the base enabling runs; DisableController
        // likewise saves before the base disabling.
        Load();
        base.EnableController();
    }

    public override void DisableController()
    {
        Save();
        base.DisableController();
    }
    #endregion
}
