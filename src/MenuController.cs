/*
 * Keeps the stack of overlay views and the popup. Each game state that has a view brings it up:
 * the title is the home page under the stack, while the pause and daily-bonus views become the
 * stack's base, and a state change clears whatever was stacked before. Views added on top (add
 * energy, not enough coins, purchase, referral...) are shown over it until popped or removed.
 * OnViewChanged is raised whenever the top view changes. ShowPopUP shows a message that blocks
 * every GUI event until the popup's close button calls ClosePopUp.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuController : MonoBehaviour {
	/// <summary>
	/// Raised with the previous and the new top view; None stands for an empty stack.
	/// </summary>
	public static event Action<UIViewType, UIViewType> OnViewChanged;
	
	/// <summary>
	/// One component per view; a view is active exactly while its type is on the stack (the title
	/// while the game is on the home page).
	/// </summary>
	public UIViewComponent[] views;
	
	public GameObject popup;
	public UILabel popupLabel;
	/// <summary>
	/// Set while the popup is open; GameController.guiEvent drops every event meanwhile.
	/// </summary>
	public bool _isPopUp = false;
	
	private List<UIViewType> _viewStack = new List<UIViewType>();
	
	private static MenuController _instance;
	
	public static MenuController GetInstance()
	{
		return _instance;
	}
	
	public UIViewType currentView
	{
		get { return GetTopView(); }
	}
	
	void Awake()
	{
		_instance = this;
		GameController.OnGameStateChanged += onGameStateChanged;
	}
	
	void OnDestroy()
	{
		GameController.OnGameStateChanged -= onGameStateChanged;
	}
	
	void Start()
	{
		// The game starts in its first state without a change event, so its view is shown here.
		onGameStateChanged(GameController.GetCurrentGameState(), GameController.GetCurrentGameState());
	}
	
	/// <summary>
	/// The title is not stacked, so the home page has no top view and the back key there still
	/// asks to quit (GameController.checkBackBtnClicked ignores it under any other overlay).
	/// </summary>
	void onGameStateChanged(GameController.gameState lastState, GameController.gameState newState)
	{
		UIViewType lastView = GetTopView();
		_viewStack.Clear();
		
		if(newState == GameController.gameState.pauseMenu)
		{
			_viewStack.Add(UIViewType.Pause);
		}
		else if(newState == GameController.gameState.dailyBonus)
		{
			_viewStack.Add(UIViewType.DailyBonus);
		}
		
		updateViews(lastView);
	}
	
	public void AddView(UIViewType view)
	{
		UIViewType lastView = GetTopView();
		_viewStack.Add(view);
		updateViews(lastView);
	}
	
	public void PopView()
	{
		if(_viewStack.Count == 0)
			return;
		
		UIViewType lastView = GetTopView();
		_viewStack.RemoveAt(_viewStack.Count - 1);
		updateViews(lastView);
	}
	
	/// <summary>
	/// Removes the topmost entry of that type, wherever it is in the stack.
	/// </summary>
	public void RemoveView(UIViewType view)
	{
		int index = _viewStack.LastIndexOf(view);
		if(index < 0)
			return;
		
		UIViewType lastView = GetTopView();
		_viewStack.RemoveAt(index);
		updateViews(lastView);
	}
	
	public UIViewType GetTopView()
	{
		if(_viewStack.Count == 0)
			return UIViewType.None;
		return _viewStack[_viewStack.Count - 1];
	}
	
	public bool ContainsView(UIViewType view)
	{
		return _viewStack.Contains(view);
	}
	
	void updateViews(UIViewType lastView)
	{
		bool onTitle = GameController.GetCurrentGameState() == GameController.gameState.startMenu;
		
		for(int i = 0; i < views.Length; i++)
		{
			views[i].gameObject.SetActive(_viewStack.Contains(views[i].viewType) || (onTitle && views[i].viewType == UIViewType.Title));
		}
		
		if(GetTopView() != lastView)
		{
			Debug.Log("MENU: view " + lastView + " -> " + GetTopView());
			
			if(OnViewChanged != null)
				OnViewChanged(lastView, GetTopView());
		}
	}
	
	public static void ShowPopUP(string message)
	{
		Debug.Log("Popup: " + message);
		
		_instance.popupLabel.text = message;
		_instance.popup.SetActive(true);
		_instance._isPopUp = true;
	}
	
	/// <summary>
	/// Called by the popup's close button (a UIButtonMessage aimed at this object).
	/// </summary>
	public void ClosePopUp()
	{
		popup.SetActive(false);
		_isPopUp = false;
	}
}
