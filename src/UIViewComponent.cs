/*
 * One menu view, shown and hidden by MenuController according to its viewType. Each time it is
 * shown it comes in over one frame and then raises OnTransitionFinished_on with its type.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIViewComponent : MonoBehaviour {
	public static event Action<UIViewType> OnTransitionFinished_on;
	
	public UIViewType viewType;
	
	void OnEnable()
	{
		StartCoroutine(transitionIn());
	}
	
	/// <summary>
	/// Waiting one frame lets every listener of the state change that showed the view run first.
	/// </summary>
	IEnumerator transitionIn()
	{
		yield return null;
		
		if(OnTransitionFinished_on != null)
			OnTransitionFinished_on(viewType);
	}
}
