/*
 * Shows or hides its GameObject to match the Play Game Services sign-in state: the object is
 * active when the signed-in state equals enableOnLogin. The state is read directly on Start and
 * whenever the app regains focus, and after that it follows the plugin's success, failure and
 * sign-out events. Handlers are attached in Awake and removed in OnDestroy rather than tied to
 * enable and disable, so a hidden object still hears the event that should show it again.
 */
using UnityEngine;

public class EnableOnGameServiceLoginStatusChange : MonoBehaviour {
	public bool enableOnLogin;
	
    public bool isGPGS = true;
    public bool isGameCenter = true;

    void Awake () {
        if(!isGPGS)
        {
            // With isGPGS off, the whole object is removed before any handler is attached, so
            // OnDestroy's removals have nothing to undo.
            Destroy(this.gameObject);
            return;
        }

        GPGManager.authenticationSucceededEvent += playerAuthenticatedEventWithMsg;
        GPGManager.authenticationFailedEvent    += playerFailedToAuthenticateEvent;
        GPGManager.userSignedOutEvent           += playerLoggedOutEvent;
	}

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            updateStatus();
        }
    }

    void Start()
    {
        updateStatus();
    }

	private void updateStatus()
	{
        bool signedIn = false;

        if (!isGPGS)
        {
            return;
        }

        signedIn = PlayGameServices.isSignedIn();

        if (signedIn)
        {
            // A confirmed sign-in asks the restore controller to restore items, on each Start and
            // on each refocus while signed in.
            PuppyRestoreController.instance.RestoreItem();
        }

        // Example: with enableOnLogin false, the object shows while signed out and hides once
        // signed in.
        this.gameObject.SetActive(enableOnLogin == signedIn);
    }

	void OnDestroy () {
        GPGManager.authenticationSucceededEvent -= playerAuthenticatedEventWithMsg;
        GPGManager.authenticationFailedEvent    -= playerFailedToAuthenticateEvent;
        GPGManager.userSignedOutEvent           -= playerLoggedOutEvent;
	}

    void playerAuthenticatedEventWithMsg(string msg)
    {
        playerAuthenticatedEvent();
    }

    void playerAuthenticatedEvent()
    {
        this.gameObject.SetActive(enableOnLogin);
    }

    void playerFailedToAuthenticateEvent(string msg)
    {
         this.gameObject.SetActive(!enableOnLogin);
    }

    void playerLoggedOutEvent()
    {        
        this.gameObject.SetActive(!enableOnLogin);
    }
}
