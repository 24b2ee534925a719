// Stand-in for the UI kit's smaller components (global namespace): UISlider,
// UIGrid, UIDraggablePanel, UICamera and UIButtonMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	// Setting it sends OnSliderChange(value) to this object.
	public float sliderValue
	{
		get { return mValue; }
		set {
			mValue = Mathf.Clamp01(value);
			gameObject.SendMessage("OnSliderChange", mValue);
		}
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	// Puts the active children first, ordered by name, and lays them out in a row.
	public void Reposition()
	{
		List<Transform> children = transform.children;
		List<Transform> active = children.FindAll(t => t.gameObject.activeSelf);
		active.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		children.RemoveAll(active.Contains);
		children.InsertRange(0, active);
		for (int i = 0; i < active.Count; i++) active[i].localPosition = new Vector3(cellWidth * i, 0f, 0f);
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public bool repositionClipping;
}

public class UICamera : MonoBehaviour { }

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool includeChildren;

	void OnClick()
	{
		GameObject go = target != null ? target : gameObject;
		if (string.IsNullOrEmpty(functionName)) return;
		if (!includeChildren) {
			go.SendMessage(functionName, gameObject);
			return;
		}
		foreach (Transform t in go.GetComponentsInChildren<Transform>()) t.gameObject.SendMessage(functionName, gameObject);
	}
}
