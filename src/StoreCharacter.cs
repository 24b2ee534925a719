/*
 * Buy button for the character shown in the shop. updatePriceBtn receives the selected type: it
 * hides the button for an unlocked character, and otherwise shows a coin, gem or in-app price
 * according to the character's currency. A click asks PurchaseController to buy. When
 * PurchaseController reports the purchase finished, the button logs an analytics event, refreshes
 * itself and raises OnPurchasedChar, which CharacterShopController uses to make the character
 * current.
 */
using UnityEngine;

public class StoreCharacter : MonoBehaviour {
    /// <summary>
    /// Raised after every finished character purchase, with no arguments. Listeners take the
    /// character from their own state.
    /// </summary>
    public static event System.Action OnPurchasedChar;
	
	public string character;
	public UILabel costLabel;
	public UILabel iapLabel;
	public UISprite uis_coinIcon;
	public UISprite uis_gemIcon;
	public AudioClip audioChing;
	public AudioClip audioActivate;
	private string purchasingItemName;
	public string activateAudioName = "error";
	public string chingAudioName = "ui_purchase";
	
	private void Awake ()
	{
		this.addListener ();
	}
	
	private void Start ()
	{
		this.audioChing = AudioContainer.getAudioClip (this.chingAudioName);
		this.audioActivate = AudioContainer.getAudioClip (this.activateAudioName);
		base.gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}
	
	private void addListener ()
	{
		PurchaseController.OnFinishPurchaseChar += new System.Action<string>(this.onFinishedPurchaseChar);
	}
	
	private void removeListener ()
	{
		PurchaseController.OnFinishPurchaseChar -= new System.Action<string>(this.onFinishedPurchaseChar);
	}
	
	private void OnDestroy ()
	{
		this.removeListener ();
	}
	
	private void onFinishedPurchaseChar (string itemName)
	{
		// itemName is only logged; the refresh uses the character last passed to updatePriceBtn.
		Debug.Log ("Devon: " + itemName);
		this.finishPurchasing ();
	}
	
	private void OnClick ()
	{
		PurchaseController.GetInstance ().purchaseCharacter (this.character);
	}
	
	private void finishPurchasing ()
	{
		FlurryController.LogEvent ("Character Purchase", "Type", this.character.ToString ());
		this.updatePriceBtn (this.character);
		if (StoreCharacter.OnPurchasedChar != null) {
			StoreCharacter.OnPurchasedChar ();
		}
	}
	
	/// <summary>
	/// Currency types other than coins, IAP or gem, such as friend invites, hide this button.
	/// Prices are shown with group separators, so 12500 reads 12,500 under an English culture.
	/// </summary>
	public void updatePriceBtn (string pc)
	{
		this.character = pc;
		if (PlayerData.getCharacterUnlocked (this.character)) {
			base.gameObject.SetActive (false);
		} else {
			base.gameObject.SetActive (true);
			if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.Coin) {
				this.costLabel.enabled = true;
				if (this.uis_coinIcon != null) {
					this.uis_coinIcon.enabled = true;
				}
				if (this.uis_gemIcon != null) {
					this.uis_gemIcon.enabled = false;
				}
				if (this.iapLabel != null) {
					this.iapLabel.enabled = false;
				}
				this.costLabel.text = PurchaseController.GetInstance ().getRequiredPriceForPurchase (this.character).ToString ("#,##0");
			} else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.IAP) {
				this.costLabel.enabled = false;
				if (this.uis_coinIcon != null) {
					this.uis_coinIcon.enabled = false;
				}
				if (this.uis_gemIcon != null) {
					this.uis_gemIcon.enabled = false;
				}
				if (this.iapLabel != null) {
					this.iapLabel.enabled = true;					
					// Shows the in-app price string, or empty text when none is returned.
					this.iapLabel.text = (!string.IsNullOrEmpty (PurchaseController.GetInstance ().getRequiredIAPForPurchase (this.character))) ? PurchaseController.GetInstance ().getRequiredIAPForPurchase (this.character) : string.Empty;
				}
			} else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.Gem) {
				this.costLabel.enabled = true;
				if (this.uis_coinIcon != null) {
					this.uis_coinIcon.enabled = false;
				}
				if (this.iapLabel != null) {
					this.iapLabel.enabled = false;
				}
				if (this.uis_gemIcon != null) {
					this.uis_gemIcon.enabled = true;
				}
				this.costLabel.text = PurchaseController.GetInstance ().getRequiredPriceForPurchase (this.character).ToString ("#,##0");
			} else {
                base.gameObject.SetActive(false);
			}
		}
	}
}
