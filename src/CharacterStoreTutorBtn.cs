/*
 * Advances the character shop walkthrough on click. It plays a sound loaded by name when the
 * button is enabled, at the saved sound volume.
 */
using UnityEngine;

public class CharacterStoreTutorBtn : MonoBehaviour
{
	private AudioClip audioClip;
	public string audioName = "generic";
	
	private void OnEnable ()
	{
		this.audioClip = AudioContainer.getAudioClip (this.audioName);
		base.gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}
	
	private void OnClick ()
	{
		CharacterShopController.GetInstance().clickedTutorNextPage();
		base.audio.clip = audioClip;
		if (base.audio.clip != null) {
			base.audio.Stop ();
			base.audio.Play ();
		}
	}
}
