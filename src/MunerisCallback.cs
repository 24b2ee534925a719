/*
 * Turns takeover lifecycle callbacks into game state. MunerisController.isShowingAD is set true
 * when a takeover loads and false when it is dismissed, fails or its request ends. The loaded and
 * request-end steps also pass the takeover's event string to static Action subscribers. When a
 * request ends, a known event string grants a reward: continuing the game, setting energy, or
 * unlocking the lucky-draw button. Incoming text messages become popups, and app events are
 * accepted and ignored.
 */
using UnityEngine;
using System.Collections;
using Muneris.AppEvent;
using Muneris.Takeover;

public class MunerisCallback : Muneris.IMunerisCallback,Muneris.ITextMessageCallback,Muneris.Takeover.ITakeoverCallback,Muneris.AppEvent.IAppEventCallback  {
	/// <summary>
	/// Set true only in the "earncoinswithvideo" branch of OnTakeoveRequestEnd; nothing in this
	/// class sets it back to false.
	/// </summary>
	public static bool watchedEarnCoinsVideoAd = false;
	/// <summary>
	/// Receives the takeover's Event string once a takeover loads; it is null-checked, so having no
	/// subscriber is allowed.
	/// </summary>
	public static System.Action<string> OnTakeoverLoadedEvent;
	public static System.Action<string> OnTakeoverRequestEndEvent;
	#region ITakeoverCallback implementation
	public void OnTakeoverRequestStart (TakeoverEvent takeoverEvent)
	{
		UnityEngine.Debug.Log ("OnTakeoverRequestStart");
	}
        public void OnTakeoverLoaded (TakeoverEvent takeoverEvent)
        {
                MunerisController.GetInstance().isShowingAD = true;
    	        if(OnTakeoverLoadedEvent!=null)
	                OnTakeoverLoadedEvent(takeoverEvent.Event);

                UnityEngine.Debug.Log ("OnTakeoverLoaded");
        }
	
	public void OnTakeoverDismiss (TakeoverEvent takeoverEvent)
	
	{
                MunerisController.GetInstance().isShowingAD = false;

		UnityEngine.Debug.Log ("OnTakeoverDismiss");
	}
	
	public void OnTakeoverFail (TakeoverEvent takeoverEvent, Muneris.MunerisException munerisException)
	{
                MunerisController.GetInstance().isShowingAD = false;

		LogController.Log ("OnTakeoverFail: \n " + munerisException.Message + "\n" + munerisException.Source +  "\n" + munerisException.StackTrace);
	}
	
	public void OnTakeoverFail (TakeoverEvent takeoverEvent, TakeoverException exception)
	{
                MunerisController.GetInstance().isShowingAD = false;

		LogController.Log ("OnTakeoverFail: \n " + exception.Message + "\n" + exception.Source +  "\n" + exception.StackTrace);
	}
	
	/// <summary>
	/// The showing flag is cleared and subscribers are notified before the reward branches run.
	/// Event strings are matched case-sensitively with Equals, and an unknown string only logs.
	/// </summary>
	public void OnTakeoveRequestEnd (TakeoverEvent takeoverEvent)
	{
                MunerisController.GetInstance().isShowingAD = false;

		if(OnTakeoverRequestEndEvent!=null)
			OnTakeoverRequestEndEvent(takeoverEvent.Event);
		Debug.Log ("OnTakeoveRequestEnd");

		if (takeoverEvent.Event.Equals("continuebyvideo")) {
			GameController.GetInstance().continueGame();
		}else if(takeoverEvent.Event.Equals("getenergybyvideo")){
			// The AddEnergy view is removed only when it is on top, so a different top view stays
			// open.
			if (MenuController.GetInstance().GetTopView() == UIViewType.AddEnergy){
				GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.RemoveView);
			}	
			// Energy is assigned rather than added: a player holding 2 or 9 energy ends with 5.
			PlayerData.energy = 5;
			Prime31.EtceteraAndroid.showAlert("",Localization.instance.Get ("Energy received"),"OK"); // don't localize OK
		}else if(takeoverEvent.Event.Equals("earncoinswithvideo")){
			// Hides the earn-coins button, shows the lucky-draw button and records the watch both
			// here and on GameController.
			watchedEarnCoinsVideoAd = true;
			GameController.GetInstance().earnCoinButton.SetActive(false);
			GameController.GetInstance().luckyDrawButton.SetActive(true);
			GameController.GetInstance().isAlreadyWatchEarnCoinAd=true;
		}
	}
	#endregion
	#region IAppEventCallback implementation
	public void OnEvent (string eventName, System.Collections.Hashtable args)
	{
	}
	#endregion
	
	public void OnTextMessageReceive(Muneris.TextMessage textMessage)
    {
		MenuController.ShowPopUP(textMessage.GetText("<o>  <o>"));

	}

	
}

/// <summary>
/// Holds an app event name together with its parameter table.
/// </summary>
public class AppEventParams
{
	public string name;
	public Hashtable param;
}
