/*
 * Binds the settings screen controls to the game's settings store in both directions. Each toggle
 * and slider handler passes its new value to GameSettingsController when that controller exists.
 * GetSettings pulls the stored values back into the controls whenever the settings screen is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIGameSettings : OverridableMonoBehaviour
{
	[SerializeField] Toggle _toggleSound;
	[SerializeField] Toggle _toggleMusic;
	[SerializeField] Toggle _toggleTips;

	[SerializeField] Slider _sliderSoundVolume;
	[SerializeField] Slider _sliderMusicVolume;

	[SerializeField] Text txt_soundVolume;
	[SerializeField] Text txt_musicVolume;

	protected override void Awake ()
	{
		base.Awake ();
		// Refreshes the controls whenever the settings screen is selected, until this panel goes.
		ApplicationController.OnSelectSettings += GetSettings;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		ApplicationController.OnSelectSettings -= GetSettings;
	}

	//use it in button UI event
	public void OnUpdateSoundToggle(Toggle toggle)
	{
		if (toggle == null) { return; }
		if (GameSettingsController.Instance != null)
		{
			GameSettingsController.Instance.EnableSound(toggle.isOn);
		}
	}

	//use it in button UI event
	public void OnUpdateMusicToggle(Toggle toggle)
	{
		if (toggle == null) { return; }
		if (GameSettingsController.Instance != null)
		{
			GameSettingsController.Instance.EnableMusic(toggle.isOn);
		}
	}

	//use it in button UI event
	public void OnUpdateTipsToggle(Toggle toggle)
	{
		if (toggle == null) { return; }
		if (GameSettingsController.Instance != null)
		{
			GameSettingsController.Instance.EnableTips(toggle.isOn);
		}
	}

	//use it in slider UI event
	public void OnUpdateSoundSlider(Slider slider)
	{
		if (slider == null) { return; }
		// The label shows the raw slider value while the store gets it cut to an int, so 75.6
		// shows "75.6%" and stores 75.
		txt_soundVolume.text = slider.value + "%";
		if (GameSettingsController.Instance != null)
		{
			GameSettingsController.Instance.SetSoundVolume((int)slider.value);
		}
	}

	//use it in slider UI event
	public void OnUpdateMusicSlider(Slider slider)
	{
		if (slider == null) { return; }
		txt_musicVolume.text = slider.value + "%";
		if (GameSettingsController.Instance != null)
		{
			GameSettingsController.Instance.SetMusicVolume((int)slider.value);
		}
	}

	public void GetSettings()
	{
		if (GameSettingsController.Instance == null) { return; }
		_toggleMusic.SetToggleValue(GameSettingsController.Instance.MusicIsEnable(), false);
		_toggleSound.SetToggleValue(GameSettingsController.Instance.SoundIsEnable(), false);
		_toggleTips.SetToggleValue(GameSettingsController.Instance.TipsIsEnable(), false);
		// Setting a slider's value fires its change event, so if the slider handlers are wired to
		// it they run here too, updating the percent label and writing the same value back.
		_sliderSoundVolume.value = GameSettingsController.Instance.SoundVolume();
		_sliderMusicVolume.value = GameSettingsController.Instance.MusicVolume();
	}
}
