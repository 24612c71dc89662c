/*
 * Maps game, input and launch events to named sounds played through SoundManager.Instance, using
 * clip names set as inspector strings. EnableController subscribes handlers to static events and
 * to the current touch handler's cancel event. DisableController removes the same set, so the two
 * are meant to be called in pairs.
 */
using UnityEngine;

public class SoundController : ControllerBase {

    /// <summary>
    /// Prefix of the click sound name; the pointed object's type id is appended to it.
    /// </summary>
    public string clickButton;
    public string clickButton1;
    public string clickButton2;
    public string menuTheme;
    public string gameTheme;
    public string startObjectAiming;
    public string launchStarDwarf;
    public string launchStarGiant;
    public string launchBlackHole;
    public string bonus1;
    public string explosion;
    public string collision;
    public string absorbtion;
    public string startGame;
    public string win;
    public string defeat;
    #region Singleton
    /// <summary>
    /// Assigned in Awake and reset to null in OnDestroy.
    /// </summary>
    public static SoundController Instance { get; protected set; }

    void Start()
    {
        // Starts the menu theme when the component begins running; PlayGameTheme later requests
        // the game theme with the same arguments.
        SoundManager.Instance.PlaySoundAsync(this.menuTheme, false, true, 0);
    }

    protected override void Awake() {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Instance = null;
    }
    #endregion

    public override void EnableController()
    {
        GameControllerBase.OnGameStarted += PlayGameTheme;
        GameControllerBase.OnLocalPlayerWin += PlayWin;
        GameControllerBase.OnLocalPlayerDefeat += PlayDefeat;
        RatingGameController.OnUpdatePlayerUsedEnergy += PlayBonus;
        ObjectTouchHandler.OnStartAiming += PlayStartAiming;
        // The cancel event belongs to the instance, so it is hooked only if a touch handler exists
        // at this moment; one created later is not subscribed.
        if (ObjectTouchHandler.Instance != null) ObjectTouchHandler.Instance.OnCancelAiming += StopAimingSound;
        ObjectLauncher.OnLaunchNewObject += PlayLaunchObject;
        PlayObject.OnPlayObjectDestroyed += PlayExplosion;
        PointerHandler.OnDown += PlayClickSound;
        base.EnableController();
    }

    public override void DisableController()
    {
        GameControllerBase.OnGameStarted -= PlayGameTheme;
        GameControllerBase.OnLocalPlayerWin -= PlayWin;
        GameControllerBase.OnLocalPlayerDefeat -= PlayDefeat;
        RatingGameController.OnUpdatePlayerUsedEnergy -= PlayBonus;
        ObjectTouchHandler.OnStartAiming -= PlayStartAiming;
        // Unsubscribes from whichever touch handler instance exists now, which may differ from the
        // one hooked in EnableController.
        if (ObjectTouchHandler.Instance != null) ObjectTouchHandler.Instance.OnCancelAiming -= StopAimingSound;
        ObjectLauncher.OnLaunchNewObject -= PlayLaunchObject;
        PlayObject.OnPlayObjectDestroyed -= PlayExplosion;
        PointerHandler.OnDown -= PlayClickSound;
        base.DisableController();
    }

    #region PlaySounds
    void PlayGameTheme()
    {
        SoundManager.Instance?.PlaySoundAsync(this.gameTheme, false, true, 0);
    }

    void PlayBonus()
    {
        SoundManager.Instance?.PlaySound(this.bonus1);
    }

    void PlayStartAiming(Vector3 position)
    {
        SoundManager.Instance?.PlaySound(this.startObjectAiming);
    }

    void StopAimingSound()
    {
        SoundManager.Instance?.StopSound();
    }

    void PlayClickSound(PointerHandler pointerHandler)
    {
        // Concatenates the prefix with the object's type id, so each pointed object type can have
        // its own click clip.
        var soundName = this.clickButton + pointerHandler.GetObjectTypeId();
        SoundManager.Instance.PlaySound(soundName, true);
    }

    void PlayWin()
    {
        SoundManager.Instance?.StopSound();
        SoundManager.Instance?.PlaySoundAsync(this.win);
    }

    void PlayDefeat()
    {
        SoundManager.Instance?.StopSound();
        SoundManager.Instance?.PlaySoundAsync(this.defeat);
    }

    void PlayLaunchObject(PhysicObject obj)
    {
        var soundName = string.Empty;
        // Only the three listed object types get a launch clip; any other type leaves soundName
        // empty, and the empty name is still passed to PlaySoundAtPoint.
        switch (obj.Type)
        {
            case PlayObjectType.Star:
                soundName = this.launchStarDwarf;
                break;
            case PlayObjectType.StarGiant:
                soundName = this.launchStarGiant;
                break;
                case PlayObjectType.BlackHole:
                soundName = this.launchBlackHole;
                break;
        }
        SoundManager.Instance.PlaySoundAtPoint(soundName, obj.transform.position);
    }

    void PlayCollision(CollisionData data)
    {
        SoundManager.Instance.PlaySoundAtPoint(this.collision, data.point);
    }

    void PlayExplosion(PlayObject obj)
    {
        // Objects whose world x-scale is 1 or smaller are ignored: a scale of 0.8 plays nothing,
        // while 1.5 stops the current sound and plays the explosion at the object's position.
        if(obj == null || obj.transform.lossyScale.x <= 1) return;
        SoundManager.Instance.StopSound();
        SoundManager.Instance.PlaySoundAtPoint(this.explosion, obj.transform.position);
    }
    #endregion
}
