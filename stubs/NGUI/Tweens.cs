// Stand-in for the UI kit's tweens (global namespace): UITweener with TweenColor,
// TweenScale and TweenTransform, and UIButtonTween, which plays the tweens of a target object
// (and can show the target before playing and hide it after).
using System;
using UnityEngine;
using AnimationOrTween;

namespace AnimationOrTween
{
	public enum EnableCondition { DoNothing, EnableThenPlay }
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	// Set by UIButtonTween to hear when this tween ends.
	internal Action<UITweener> onFinished;

	float mFactor;
	int mDirection = 1;

	// Runs while enabled: moves the factor by deltaTime / duration towards the end of the current
	// direction, then stops and reports.
	void Update()
	{
		mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1f);
		bool finished = mDirection > 0 ? mFactor >= 1f : mFactor <= 0f;
		if (finished) mFactor = Mathf.Clamp01(mFactor);
		Sample(Ease(mFactor));
		if (!finished) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this);
		Action<UITweener> done = onFinished;
		onFinished = null;
		if (done != null) done(this);
	}

	float Ease(float f)
	{
		switch (method) {
			case Method.EaseIn: return 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
			case Method.EaseOut: return Mathf.Sin(f * Mathf.PI * 0.5f);
			case Method.EaseInOut: return 0.5f - 0.5f * Mathf.Cos(f * Mathf.PI);
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
		}
		return f;
	}

	static float Bounce(float f)
	{
		if (f < 1f / 2.75f) return 7.5625f * f * f;
		if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
		if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
		f -= 2.625f / 2.75f;
		return 7.5625f * f * f + 0.984375f;
	}

	protected abstract void Sample(float factor);

	public void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	// Back to the start of the current direction.
	public void Reset()
	{
		mFactor = mDirection > 0 ? 0f : 1f;
		Sample(Ease(mFactor));
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float factor)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor) { transform.localScale = from + (to - from) * factor; }
}

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	protected override void Sample(float factor)
	{
		if (from != null && to != null) transform.position = from.position + (to.position - from.position) * factor;
	}
}

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public bool includeChildren;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;

	int mActive;
	bool mForward;

	void OnClick() { if (enabled) Play(true); }

	UITweener[] Tweens()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		return includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
	}

	// Plays the active target's tweens; when the last one ends, callWhenFinished goes to eventReceiver.
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy) {
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			go.SetActive(true);
		}
		UITweener[] tweens = Tweens();
		mActive = tweens.Length;
		mForward = forward;
		foreach (UITweener tw in tweens) {
			tw.Play(forward);
			tw.onFinished = OnTweenFinished;
		}
	}

	void OnTweenFinished(UITweener tw)
	{
		if (--mActive != 0) return;
		if ((int)disableWhenFinished == (mForward ? 1 : -1)) (tweenTarget != null ? tweenTarget : gameObject).SetActive(false);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
	}

	public void ResetAll()
	{
		foreach (UITweener tw in Tweens()) tw.Reset();
	}
}
