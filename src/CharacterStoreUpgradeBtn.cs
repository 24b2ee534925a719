/*
 * Toggles the character shop's upgrade panel on click, with the activate sound. When canClick is
 * false it only plays the error sound. CharacterShopController sets canClick and drives the two
 * tweens stored here.
 */
using UnityEngine;

public class CharacterStoreUpgradeBtn : MonoBehaviour
{
	public UIButtonTween uiBtnTween_DisplayUpgrade;
	public UIButtonTween uiBtnTween_HideUpgrade;
	public bool canClick;
	public AudioClip audioActivate;
	public AudioClip audioError;
	public string activateAudioName = "generic";
	public string errorAudioName = "error";
	
	private void Start ()
	{
		this.audioError = AudioContainer.getAudioClip (this.errorAudioName);
		this.audioActivate = AudioContainer.getAudioClip (this.activateAudioName);
		base.gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}
	
	private void OnClick ()
	{
		base.gameObject.audio.clip = ((!this.canClick) ? this.audioError : this.audioActivate);
		base.gameObject.audio.Play ();
		if (!this.canClick) {
			return;
		}
		
		FlurryController.LogEvent("@ Char Store Toggle Upgrade Panel");
		
		CharacterShopController.GetInstance().toggleUpgradePanel();
	}
}
