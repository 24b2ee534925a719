/*
 * One stamp of the daily-bonus page with its two tweens: uib_Display brings the stamp in, uib_Hide
 * takes it out during the full-set animation.
 */
using UnityEngine;

public class DialogInfo : MonoBehaviour {
	public UIButtonTween uib_Display;
	public UIButtonTween uib_Hide;
}
