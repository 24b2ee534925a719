/*
 * Hides its GameObject once Play Game Services sign-in succeeds, and shows it again after a failed
 * sign-in or a sign-out. Handlers stay attached from Awake until OnDestroy, so the object keeps
 * listening while hidden. It never reads the current sign-in state, so it keeps its scene state
 * until the first event arrives.
 */
using UnityEngine;

public class LoggedInDisabledGameServiceBtn : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        GPGManager.authenticationSucceededEvent += playerAuthenticated;
        GPGManager.authenticationFailedEvent    += playerFailedToAuthenticateEvent;
        GPGManager.userSignedOutEvent           += playerLoggedOutEvent;
	}

    void OnDestroy()
    {
        GPGManager.authenticationSucceededEvent -= playerAuthenticated;
        GPGManager.authenticationFailedEvent    -= playerFailedToAuthenticateEvent;
        GPGManager.userSignedOutEvent           -= playerLoggedOutEvent;
    }

    void playerAuthenticatedEvent()
    {
        this.gameObject.SetActive(false);
    }

    void playerAuthenticated(string msg)
    {
        playerAuthenticatedEvent();
    }

    void playerFailedToAuthenticateEvent(string msg)
    {
        this.gameObject.SetActive(true);
    }

    void playerLoggedOutEvent()
    {
        this.gameObject.SetActive(true);
    }
}
