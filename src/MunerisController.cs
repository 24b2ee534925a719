/*
 * Bridges game events to the Muneris service through one persistent MonoBehaviour. Direct calls
 * report offer, support and video events, or start purchases, at once when the singleton's enabled
 * flag is set. The Has* methods ask the takeover system whether an offer is available. Game-state
 * changes from GameController trigger promo and featured reports, and a counter lets only some
 * promos through. Events passed to Report wait in two lists until a UI transition finishes on a
 * non-title screen and the game is idle; then the reportEvents coroutine sends them. Pausing or
 * quitting the app drops those waits and flushes the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using MiniJSON;
using ChartboostSDK;


using Muneris;


public class MunerisController : MonoBehaviour
{
    /// <summary>
    /// Set by init; GetInstance returns it, and the public methods read enabled through it rather
    /// than through this.
    /// </summary>
    private static MunerisController _instance;
    private MunerisCallback _callback;

    public static Action OnPurchaseBegan;
    public static Action OnPurchaseFinished;

    public bool enabled = true;
    /// <summary>
    /// Only every promoFrequency-th AttemptShowPromo call reports: with 3, calls 3, 6 and 9 report
    /// and the rest are skipped.
    /// </summary>
    public int promoFrequency = 3;
    public bool isShowingAD;
    public bool showPromo;
    private int promoCount;

    public bool isPreviousCoinsVideoAD;

    /// <summary>
    /// Pending plain event names. reportEvents takes them from the end, so they are sent newest
    /// first.
    /// </summary>
    ArrayList appEvents  = new ArrayList();
    /// <summary>
    /// Pending name-and-parameter events, which are sent only after appEvents is empty.
    /// </summary>
    ArrayList appEventParams  = new ArrayList();
    /// <summary>
    /// True from each game-state change until a UI transition finishes on a screen other than Title
    /// or None; while it is true, queued events wait.
    /// </summary>
    bool reportEventsOnHold = true;
    /// <summary>
    /// Guards reportEvents so that only one draining pass runs at a time.
    /// </summary>
    bool reportEventsRunning;
    /// <summary>
    /// Set to false on pause or quit so that every wait in reportEvents is skipped and the queue
    /// empties at once; a finished pass sets it back to true.
    /// </summary>
    bool reportEventsWaitFrames = true;
    
    GameController.gameState currentGameState;
    
    public static MunerisController GetInstance ()
    {
        // Before init this logs but still returns null, so callers that read a member of the
        // result throw.
        if (_instance == null)
            Debug.LogError ("MunerisController not yet initialized");
        return _instance;
    }

    void Awake()
    {
        // A second instance destroys itself before subscribing, so the first one stays the only
        // live, subscribed instance.
        if (FindObjectsOfType(typeof(MunerisController)).Length > 1)
        {
            Debug.LogWarning("More than 1 MunerisController?");
            DestroyImmediate(gameObject);
            return;
        }
        addListeners();
        init();

        // Survives scene loads, so queued events and the promo counter carry over.
        DontDestroyOnLoad (gameObject);
    }

    void OnDestroy()
    {
        // This also runs for a destroyed duplicate; removing C# event handlers that were never
        // added does nothing.
        removeListeners();
    }

    void init()
    {
        _callback = new MunerisCallback ();
        _instance = this;
    }

    public void ShowOffers()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("offers");
    }

    public void ShowCustomerSupport()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("customersupport");
    }

    public void ShowMoreApps()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("moreapps");
    }

    public bool HasOffers()
    {
        // True only when an availability result exists and shows at least one available;
        // CheckAvailability is called a second time to read the count.
        if (Muneris.Takeover.Takeovers.CheckAvailability("offers") != null && (Muneris.Takeover.Takeovers.CheckAvailability("offers").AvailableCount > 0))
            return true;

        return false;
    }

    public void ShowFeatured()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("featured");
    }

    public bool HasContinueVideo()
    {
        if (Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo") != null && (Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo").AvailableCount > 0))
            return true;

        return false;
    }


    public void ContinueByVideo()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("continuebyvideo");
    }

    public bool HasEnergyVideo()
    {
        if (Muneris.Takeover.Takeovers.CheckAvailability("getenergybyvideo") != null && (Muneris.Takeover.Takeovers.CheckAvailability("getenergybyvideo").AvailableCount > 0))
            return true;

        return false;
    }
    
    public void RepienishEnergyByVideo()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("getenergybyvideo");
    }

    public bool HasCoinsVideo()
    {
        if (Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo") != null && (Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo").AvailableCount > 0))
            return true;

        return false;
    }

    public void EarnCoinsByVideo()
    {
        if (GetInstance().enabled)
        {
            // Set before the report and never cleared in this class, so it stays true after the
            // first coins-video request.
            isPreviousCoinsVideoAD = true;
            Muneris.AppEvent.AppEvents.Report("earncoinswithvideo");
        }
    }

    /// <summary>
    /// Does not check enabled. Counts only while showPromo is true; with promoFrequency 3 the count
    /// goes 1, 2, 3 and only the third call reports ev. A promoFrequency of 0 makes the modulo
    /// throw DivideByZeroException.
    /// </summary>
    void AttemptShowPromo(string ev)
    {
        if (showPromo)
        {
            promoCount++;

            if (promoCount % promoFrequency == 0)
                Muneris.AppEvent.AppEvents.Report(ev);
        }
    }
    
    public void RequestPurchase(string packageName)
    {
        if (GetInstance().enabled)
            Muneris.VirtualStore.VirtualStore.Purchase(packageName);
    }

    public bool IsFacebookLoggedIn()
    {
        return Muneris.Facebook.Facebook.IsLoggedIn();
    }
    
    /// <summary>
    /// Queues the name instead of sending it; reportEvents sends it after the next qualifying UI
    /// transition, pause or quit.
    /// </summary>
    public void Report(string name)
    {
        appEvents.Add(name);
    }
    
    public void Report(string name, Hashtable param)
    {
        AppEventParams appEvent = new AppEventParams();
        appEvent.name = name;
        appEvent.param = param;
        appEventParams.Add(appEvent);
    }

    IEnumerator reportEvents()
    {
        // A call made while a pass is running ends at once. The running pass rechecks Count on
        // every loop, so events added in the meantime are still sent.
        if (!reportEventsRunning)
        {
            reportEventsRunning = true;
            
            // Yields once, except when flushing: a quit or a pause leaves no later step to wait for.
            if (reportEventsWaitFrames)
                yield return new WaitForFixedUpdate();

            while (appEvents.Count > 0)
            {
                // Waits while the state is none, opening, playing, characterStore or
                // askForContinue, or while the MissionClear view is open.
                while ((currentGameState == GameController.gameState.none || 
                        currentGameState == GameController.gameState.opening ||
                        currentGameState == GameController.gameState.playing ||
                        currentGameState == GameController.gameState.characterStore ||
                        currentGameState == GameController.gameState.askForContinue || 
                        MenuController.GetInstance().ContainsView(UIViewType.MissionClear)) && 
                        reportEventsWaitFrames)
                    yield return null;
                
                // Then waits until a finished UI transition lifts the hold set by the last state
                // change.
                while (reportEventsOnHold && reportEventsWaitFrames)
                    yield return null;
                
                LogController.Log("Reporting app event: " + (appEvents[appEvents.Count - 1] as string));
                // Sends the last element and removes it only after sending.
                Muneris.AppEvent.AppEvents.Report(appEvents[appEvents.Count - 1] as string);
                appEvents.RemoveAt(appEvents.Count - 1);
                
                // Normally sends one event per frame; when flushing, all events go out without
                // yielding.
                if (reportEventsWaitFrames)
                    yield return null;
            }
            
            // Parameterized events pass through the same waits, but only after every plain name
            // has been sent.
            while (appEventParams.Count > 0)
            {
                while ((currentGameState == GameController.gameState.none || 
                        currentGameState == GameController.gameState.opening ||
                        currentGameState == GameController.gameState.playing ||
                        currentGameState == GameController.gameState.characterStore ||
                        currentGameState == GameController.gameState.askForContinue || 
                        MenuController.GetInstance().ContainsView(UIViewType.MissionClear)) && 
                        reportEventsWaitFrames)
                    yield return null;
            
                while (reportEventsOnHold && reportEventsWaitFrames)
                    yield return null;
            
                LogController.Log("Reporting app event: " + (appEventParams[appEventParams.Count - 1] as AppEventParams).name);
                Muneris.AppEvent.AppEvents.Report((appEventParams[appEventParams.Count - 1] as AppEventParams).name, (appEventParams[appEventParams.Count - 1] as AppEventParams).param);
                appEventParams.RemoveAt(appEventParams.Count - 1);
                
                if (reportEventsWaitFrames)
                    yield return null;
            }
            
            // Returns to normal per-frame pacing after a flush pass.
            reportEventsWaitFrames = true;
            reportEventsRunning = false;
        }
    }

    
    void OnGameStateChanged(GameController.gameState lastgameState, GameController.gameState gameState)
    {
        currentGameState = gameState;
        // Every state change holds the queue again until the new screen's transition finishes.
        reportEventsOnHold = true;
        
        Debug.Log ("MUNERIS: currentGameState: " + GameController.GetInstance().currentGameState.ToString());

        
        if (gameState == GameController.gameState.missionReport)
        {
                AttemptShowPromo("promo4");
        }
        else if (gameState == GameController.gameState.options)
        {
                // Featured is shown on every visit to options and is not thinned by
                // promoFrequency.
                ShowFeatured();
        }
        else if (gameState == GameController.gameState.store)
        {
                AttemptShowPromo("promo1");
        }
        else if (gameState == GameController.gameState.characterStore)
        {
            // Entering characterStore from store reports promo5, and entering from any other state
            // reports promo2; both go through the promo counter.
            if (lastgameState == GameController.gameState.store)
            {
                    AttemptShowPromo("promo5");
            }
            else
            {
                    AttemptShowPromo("promo2");
            }
            
        }
        else if (gameState == GameController.gameState.pauseMenu)
        {
                AttemptShowPromo("promo3");
        }

    }

    void onUITransFinished (UIViewType type)
    {
        // Transitions to Title or None leave the hold in place.
        if (type != UIViewType.Title && type != UIViewType.None)
        {
            reportEventsOnHold = false;
            StartCoroutine(reportEvents());
        }
    }
    
    void OnApplicationQuit()
    {
        // Switches to flush mode. If a pass is already running, it stops waiting and finishes
        // without yielding.
        reportEventsWaitFrames = false;
        if (!reportEventsRunning)
            StartCoroutine(reportEvents());
    }
    
    void OnApplicationPause(bool paused)
    {
        // Runs both when pausing and when resuming, so the queue is flushed either way.
        reportEventsWaitFrames = false;

        Debug.Log("Muneris: reportEventsRunning " + reportEventsRunning);
        
        if (!reportEventsRunning)
            StartCoroutine(reportEvents());

        // Clears isShowingAD only when the app goes to the background.
        if (paused)
        {
            Debug.Log ("Muneris: isShowingAD " + isShowingAD);
            isShowingAD = false;
        }
    }


    #region listeners

    void addListeners()
    {
        PPAController.OnPPACompleted += onPPACompleted;
        GameController.OnGameStateChanged += OnGameStateChanged;
        GameController.OnGameInit += onGameInit;
        UIViewComponent.OnTransitionFinished_on += onUITransFinished;
    }

    void removeListeners()
    {
        PPAController.OnPPACompleted -= onPPACompleted;
        GameController.OnGameStateChanged -= OnGameStateChanged;
        GameController.OnGameInit -= onGameInit;
        UIViewComponent.OnTransitionFinished_on -= onUITransFinished;
    }
    
    void onGameInit ()
    {
        // Runs on every game-init event; removing and then adding re-registers the same _callback
        // object.
        Muneris.Muneris.RemoveCallback(_callback);
        Muneris.Muneris.AddCallback(_callback);

        Muneris.Takeover.Takeovers.ShowBuiltinUI = true;
        totalGamesAtInit = PlayerData.totalGames;
    }


    
    
    int totalGamesAtInit;

    IEnumerator ShowFeaturedDelayed ()
    {
        yield return new WaitForSeconds(1.5f);
        ShowFeatured();
    }

    void onPPACompleted (string number)
    {
        // Each completion sends two events: the raw value, and the same value prefixed with "PPA:
        // ".
        Muneris.AppEvent.AppEvents.Report(number);
        Muneris.AppEvent.AppEvents.Report("PPA: " + number);
    }


    #endregion


    
    
    
}
