/*
 * Turns a store button into either a coin-pack purchase or a free-coins offer screen. Its price
 * and quantity labels are refreshed from PlayerData whenever the purchase controller signals new
 * prices, keyed by the product id from getPackageString. On click it plays a sound at the saved
 * volume, then either shows offers for the free types or starts an in-app purchase of that product
 * id.
 */
using UnityEngine;

public class IAPBtn : MonoBehaviour {
	public enum IAPType { 
        // COINS ------------------
        Pack1, 
        Pack2, 
        Pack3, 
        Pack4, 
        Pack5, 
        Free, 
        FreeCoinsFromStore, 
        FreeCoinsFromCharStore, 
        FreeCoinsFromTitle,

        // Packages ---------------
        Package

    }
	
	public IAPType iapType;
	
	public UILabel priceLabel;
	public UILabel quantityLabel;
	
	public string packageName = string.Empty;
	
	public string chingAudioName = "generic";
	public string activeAudioName = "mission";
	
	private AudioClip audioChing;
	private AudioClip audioActivate;
	
	void Awake () {
		// Subscribed in Awake and removed in OnDestroy, so a disabled button still receives
		// updated prices. The labels keep their scene text until the first update.
		PurchaseController.OnPriceUpdated += onPriceUpdated;
	}
	
	void OnDestroy () {
		PurchaseController.OnPriceUpdated -= onPriceUpdated;
	}
	
	void onPriceUpdated () {
		if (priceLabel) priceLabel.text = PlayerData.getPriceById(getPackageString());
        if (quantityLabel) quantityLabel.text = PlayerData.getQuantityById(getPackageString()).ToString();
	}
	
	void OnEnable () {
		audioChing = AudioContainer.getAudioClip(chingAudioName);
		audioActivate = AudioContainer.getAudioClip(activeAudioName);
		// Needs an AudioSource on the same object. The volume is re-read from settings each time
		// the button is enabled.
		gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}

	void OnClick () {
		audio.clip = audioChing;
        if(audio.clip != null) { 
			audio.Play();
		}
		purchaseItem();
	}
	
	void purchaseItem () {
        FlurryController.LogEvent("@ " + iapType + " " + ((iapType == IAPType.Package) ? packageName : string.Empty) + " from " + GameController.GetInstance().currentGameState);

        switch (iapType)
        {
            case IAPType.FreeCoinsFromTitle:
            case IAPType.FreeCoinsFromCharStore:
            case IAPType.FreeCoinsFromStore:
            // All four free types share one action, the offers screen, so no purchase is ever
            // started for them.
            case IAPType.Free:
                MunerisController.GetInstance().ShowOffers();
                break;
            default:
                PurchaseController.PurchaseInAppProduct(getPackageString());
                break;
        }
	}
	
	string getPackageString () {
		switch (iapType) {
		case IAPType.Pack1:
			return "coinpack1";
		case IAPType.Pack2:
			return "coinpack2";
		case IAPType.Pack3:
			return "coinpack3";
		case IAPType.Pack4:
			return "coinpack4";
		case IAPType.Pack5:
			return "coinpack5";
        case IAPType.Package:
            // Package buttons buy whatever product id is entered in packageName in the inspector.
            return packageName;
		default:
			return string.Empty;
		}
	}
}
