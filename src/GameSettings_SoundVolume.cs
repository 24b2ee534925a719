/*
 * Shows the saved sound volume on the slider when enabled, and saves each slider change back to
 * PlayerData.
 */
using UnityEngine;

public class GameSettings_SoundVolume : MonoBehaviour {
	public UISlider slider;
	
	void OnEnable() {
		slider.sliderValue = PlayerData.settingsSoundVolume;
	}
	
	void OnSliderChange(float volume) {
		PlayerData.settingsSoundVolume = volume;
	}
}
