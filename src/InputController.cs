/*
 * Turns arrow keys, touch swipes and on-screen buttons into four direction events broadcast
 * through the static InputEvent. Each frame, Update reads the keys, picks a finger that began a
 * touch in the allowed area, and fires once that finger's offset from its start passes a threshold
 * sized from screen DPI and the player's sensitivity. init, run at each run start, recomputes that
 * threshold and the excluded screen rectangle. The control type decides whether swipes and keys or
 * the button gamepad are active. Every event clears the tracked finger, so each touch yields at
 * most one swipe while it is held.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	/// <summary>
	/// Listeners get one call per detected move. raiseEvent skips the call when nobody is
	/// subscribed.
	/// </summary>
	public static InputEventHandler InputEvent;
	public delegate void InputEventHandler (inputAction action);
	public enum inputAction { swipeUp, swipeDown, swipeLeft, swipeRight }
    public bool initialized = false;
	
	private static InputController _instance;
	
	private float _sensitivity;
	private bool _startTouchCount = false;
	private Vector3 _v_startPosition;
	
	public float yInputBias = 1.2f;
	public float swipeTolerance = 0.004f;
	
	private float dpc;
    public float moveCmToActive = 0.3f;

    private Vector3 _lastTouchPosition;

	public bool checkInvalidBounds = false;
	public Transform TLInvalid;
	public Transform BRInvalid;
    public Transform TLCharStoreValid;
    public Transform BRCharStoreValid;
	private Rect _invalidRect;
    private Rect CharStoreValidRect;
	
	public GameObject go_gamePad;

    private bool _isEnabledForNewInput = true;
    /// <summary>
    /// Id of the touch being tracked for a swipe, where -1 means none. Every fired swipe, and every
    /// lift of all fingers, sets it back to -1.
    /// </summary>
    private int _currentFingerId = -1;
    public Camera CharStoreCamera;
    public Camera GameCamera;
    private Touch t = new Touch();

	public static InputController GetInstance () {
		if (_instance == null) {
			Debug.LogError("InputController uninitialized");
		}
		return _instance;
	}

	public void init () {
		_sensitivity = PlayerData.settingsSensitivity;
        Debug.Log("Screen heigth: " + Screen.height + "        " + Screen.dpi);
        
        // Example: a 320-dpi screen gives dpc = 320 / 2.2 ≈ 145.5 px. With no DPI reported, a
        // 720-px-wide screen gives 720 / 20 = 36 px.
        if (Screen.dpi == 0.0f)
        {
            dpc = (Screen.width)/20.0f; //only use this if we cant get a proper reading from the system
        }
        else{
		    dpc = Screen.dpi/2.2f;
        }

        swipeTolerance =0.007f;
		
		Debug.Log("DPI: " + dpc + "          SwipeTolerance: " + swipeTolerance);
		
		if (checkInvalidBounds) {
			Vector3 p1 = GameCamera.WorldToScreenPoint(TLInvalid.position);
			Vector3 p2 = GameCamera.WorldToScreenPoint(BRInvalid.position);
			// The rect starts at the top-left marker's x and the bottom-right marker's y, which is
			// the lower edge because screen y grows upward. Abs keeps the width and height
			// positive.
			_invalidRect = new Rect(p1.x, p2.y, Mathf.Abs(p1.x - p2.x), Mathf.Abs(p1.y - p2.y));
			Debug.Log("invlaid rect: " + _invalidRect.ToString());
		}
		
		_isEnabledForNewInput = true;
		_startTouchCount = false;
	}

    void Start()
    {
        // The character-store rect is computed once at Start from its own camera, unlike the
        // in-game rect, which init rebuilds for each run.
        updateCharStoreInputRect();
    }

    private void updateCharStoreInputRect()
    {
        Vector3 p1 = CharStoreCamera.WorldToScreenPoint(TLCharStoreValid.position);
        Vector3 p2 = CharStoreCamera.WorldToScreenPoint(BRCharStoreValid.position);
        CharStoreValidRect = new Rect(p1.x, p2.y, Mathf.Abs(p1.x - p2.x), Mathf.Abs(p1.y - p2.y));
    }

    void addListeners () {
		GameController.OnGameStateChanged += onGameStateChanged;
		GameController.OnPrepareRun += onPrepareRun;
	}

	void removeListeners () {
		GameController.OnGameStateChanged -= onGameStateChanged;
		GameController.OnPrepareRun -= onPrepareRun;
	}

	void Awake () {
		_instance = this;
		addListeners();
	}

	void OnDestroy () {
		removeListeners();
	}

    void Update()
    {
        // In Button mode this returns before keys and touches are read, leaving pressedBtn as the
        // only source of events.
        if (!initialized) initialized = true;
        if (GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType == GameControlType.Button)
        {
            return;
        }

        //NEW swipe gesture
        //========================

        if(Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Arrow keys fire immediately, whether or not a touch is being tracked.
            raiseEvent(inputAction.swipeLeft);
        }
        if(Input.GetKeyDown(KeyCode.RightArrow))
        {
            raiseEvent(inputAction.swipeRight);
        }
        if(Input.GetKeyDown(KeyCode.UpArrow))
        {
            raiseEvent(inputAction.swipeUp);
        }
        if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            raiseEvent(inputAction.swipeDown);
        }

        // if currentFinger is not set
        // find one
        if (_currentFingerId == -1)
        {
            // In the editor the loop reads index 0 only, when there is a touch. On a device it walks
            // the touches until one in its Began phase starts a swipe.
            for (int i = 0; (Application.isEditor ? Mathf.Min(1, Input.touchCount) : Input.touchCount) > i; i++)
            {
                t = Input.touches[i];
                if (GameController.GetInstance().currentGameState == GameController.gameState.characterStore)
                {
                    //this new limit, its to fix the bug that if you hold on to valid position doing a input
                    //but then move your finger to an invalid area the character still continue to swipe.
                    if (t.phase == TouchPhase.Began)
                    {
                        // In the character store, a touch must begin inside the valid rect.
                        // Elsewhere it must begin outside the excluded rect. With
                        // checkInvalidBounds off, any starting point is accepted.
                        if (!checkInvalidBounds || CharStoreValidRect.Contains(new Vector2(t.position.x, t.position.y)))
                        {
                            _currentFingerId = t.fingerId;
                            _v_startPosition = t.position;
                            _lastTouchPosition = _v_startPosition;
                        }
                    }
                }
                else
                {
                    if (t.phase == TouchPhase.Began)
                    {
                        if (!checkInvalidBounds || !_invalidRect.Contains(new Vector2(t.position.x, t.position.y)))
                        {
                            _currentFingerId = t.fingerId;
                            _v_startPosition = t.position;
                            _lastTouchPosition = _v_startPosition;
                        }
                    }
                }
                if (_currentFingerId != -1)
                    break;
            }
        }

        // if currentFinger is set
        // check how this current is progressing 
        if (_currentFingerId != -1)
        {
            // also if currentfingerId is still valid
            if (Input.touchCount > 0)
            {
                // If other fingers remain but the tracked one is gone, the id is dropped so that
                // another finger can start a swipe.
                bool trackedFingerFound = false;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.touches[i].fingerId == _currentFingerId)
                    {
                        trackedFingerFound = true;
                        t = Input.touches[i];
                        break;
                    }
                }
                
                if (trackedFingerFound)
                {
                    Vector3 currentfingerPosition = t.position;
                    // Offsets are start minus current. A positive deltaX means the finger moved
                    // left, and a positive deltaY means it moved down, because screen y grows
                    // upward.
                    float _deltaX = _v_startPosition.x - currentfingerPosition.x;
                    float _deltaY = _v_startPosition.y - currentfingerPosition.y;

                    // Threshold in pixels: with dpc 145.5, moveCmToActive 0.3 and sensitivity 0.5,
                    // it is 145.5 × 0.3 × 1.5 ≈ 65.5. Sensitivity 1 gives ≈ 43.6, and sensitivity
                    // 0 gives ≈ 87.3.
                    float threshold = dpc * moveCmToActive * (1f + (1f - _sensitivity));

                    //wont move to more then 30 degrees
                    //or tan30 = 0.5773502691896257645091487805
                    //or tan30 in radians, 30*Mathf.PI/180 = 0.5235987755982988730771072306187
                    if (Mathf.Abs(_deltaY) / Mathf.Abs(_deltaX) < Mathf.Tan(30 * Mathf.PI / 180))
                    {
                        // Moves within 30 degrees of horizontal count as left or right and need
                        // 1.25 times the threshold, about 81.8 px in the example. Steeper moves
                        // need only the threshold itself. A move with no horizontal part divides
                        // by zero, giving infinity or NaN; both fail the comparison and fall
                        // through to the vertical branch.
                        if (_deltaX > threshold * 1.25F)
                        {
                            raiseEvent(inputAction.swipeLeft);
                            _currentFingerId = -1;
                        }

                        if (_deltaX < -threshold * 1.25F)
                        {
                            raiseEvent(inputAction.swipeRight);
                            _currentFingerId = -1;

                        }
                    }
                    else
                    {
                        if (_deltaY > threshold)
                        {
                            raiseEvent(inputAction.swipeDown);
                            _currentFingerId = -1;
                        }
                        if (_deltaY < -threshold)
                        {
                            raiseEvent(inputAction.swipeUp);
                            _currentFingerId = -1;
                        }
                    }
                    // Remembered so that the lift branch can judge the swipe from where the finger
                    // was last seen.
                    _lastTouchPosition = currentfingerPosition;
                }
                else
                {
                    _currentFingerId = -1;
                }
            }
            else
            {
                // All fingers have lifted, so the last seen position is judged against a threshold
                // one fifth as large: about 13.1 px vertical and 16.4 px horizontal in the
                // example. A short flick that ended before crossing the full threshold therefore
                // still counts.
                Vector3 FingerStopped = _lastTouchPosition;
                float _deltaX = _v_startPosition.x - FingerStopped.x;
                float _deltaY = _v_startPosition.y - FingerStopped.y;

                float threshold = dpc * moveCmToActive * (1f + (1f - _sensitivity)) * 0.2f;

                //wont move to more then 30 degrees
                //or tan30 = 0.5773502691896257645091487805
                //or tan30 in radians, 30*Mathf.PI/180 = 0.5235987755982988730771072306187
                if (Mathf.Abs(_deltaY) / Mathf.Abs(_deltaX) < Mathf.Tan(30 * Mathf.PI / 180))
                {
                    if (_deltaX > threshold * 1.25F)
                    {
                        raiseEvent(inputAction.swipeLeft);
                        _currentFingerId = -1;
                    }

                    if (_deltaX < -threshold * 1.25F)
                    {
                        raiseEvent(inputAction.swipeRight);
                        _currentFingerId = -1;
                    }
                }
                else
                {
                    if (_deltaY > threshold)
                    {
                        raiseEvent(inputAction.swipeDown);
                        _currentFingerId = -1;
                    }
                    if (_deltaY < -threshold)
                    {
                        raiseEvent(inputAction.swipeUp);
                        _currentFingerId = -1;
                    }
                }

                // The tracked finger is dropped on lift whether or not a swipe fired.
                _currentFingerId = -1;
            }
        }
    }

	void onGameStateChanged(GameController.gameState lastGameState, GameController.gameState gameState) {
		activeInputControlRelated();
	}

	void onPrepareRun () {
		// Sensitivity, the DPI-based threshold and the excluded rect are refreshed at each run
		// start, so a sensitivity change takes effect on the next run.
		init();
	}

	void raiseEvent (inputAction action) {
		if (InputEvent != null) {
			InputEvent(action);
		}
	}

	public void pressedBtn (InputBtnType ibt) {
		// Buttons are ignored in Swipe mode, mirroring how Update ignores touches and keys in
		// Button mode.
		if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType == GameControlType.Swipe){
			return;
		}
		switch (ibt) {
		case InputBtnType.Up:
			raiseEvent(inputAction.swipeUp);
			break;
		case InputBtnType.Down:
			raiseEvent(inputAction.swipeDown);
			break;
		case InputBtnType.Right:
			raiseEvent(inputAction.swipeRight);
			break;
		case InputBtnType.Left:
			raiseEvent(inputAction.swipeLeft);
			break;
		}
	}
	
	private void activeInputControlRelated () {
		if (go_gamePad == null) {
			return;
		}
		// On every game-state change, the gamepad is shown only when the control type is Button.
		go_gamePad.SetActiveRecursively(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType == GameControlType.Button);
	}
}
