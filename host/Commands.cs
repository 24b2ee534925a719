// The player's and the device's input, one command a line (the table in the README): each command
// acts on the scene Scene.Build made, then runs a frame so its effect shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	// Set by quit: the host stops reading commands.
	public static bool Quit { get; private set; }

	public static void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		string[] words = line.Split(new[] { ' ' }, 2);
		string command = words[0];
		string rest = words.Length > 1 ? words[1].Trim() : "";
		string[] args = rest.Split(new[] { ' ' }, 2);
		string text = args.Length > 1 ? args[1].Trim() : "";

		GameObject g;
		switch (command) {
		case "click":
			if ((g = Button(rest)) == null) return;
			g.SendMessage("OnClick");
			break;
		case "press":
			if ((g = Button(rest)) == null) return;
			g.SendMessage("OnPress", true);
			Engine.Frame();
			g.SendMessage("OnPress", false);
			break;
		case "key":
			KeyCode key;
			if (!Enum.TryParse(rest, true, out key)) { Console.WriteLine("no such key: " + rest); return; }
			Input.HostKeyDown(key);
			break;
		case "swipe":
			if (!Swipe(rest)) { Console.WriteLine("no such direction: " + rest + " (up, down, left, right)"); return; }
			break;
		case "slider":
			float value;
			if ((g = Find(args[0])) == null) return;
			if (g.GetComponent<UISlider>() == null) { Console.WriteLine("no slider: " + args[0]); return; }
			if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) { Console.WriteLine("no such value: " + text); return; }
			g.GetComponent<UISlider>().sliderValue = value;
			break;
		case "type":
			if ((g = Find(args[0])) == null) return;
			if (g.GetComponentInChildren<UILabel>() == null) { Console.WriteLine("no label to type into: " + args[0]); return; }
			g.GetComponentInChildren<UILabel>().text = text;
			g.SendMessage("OnSubmit");
			break;
		case "tap":
			if ((g = Find(rest)) == null) return;
			if (g.GetComponent<Collider>() == null) { Console.WriteLine("nothing to tap on: " + rest); return; }
			Physics.HostPointerCollider = g.GetComponent<Collider>();
			Input.HostMouseDown(Camera.main != null ? Camera.main.WorldToScreenPoint(g.transform.position) : g.transform.position);
			Engine.Frame();
			Physics.HostPointerCollider = null;
			return;
		case "gui":
			GUI.HostPress(rest);
			break;
		case "answer":
			if (!Prime31.EtceteraAndroid.Answer(rest)) {
				Console.WriteLine(Prime31.EtceteraAndroid.OpenDialog == null ? "no dialog open" : "no such dialog button: " + rest);
				return;
			}
			break;
		case "focus":
		case "pause":
			bool on;
			if (!bool.TryParse(rest, out on)) { Console.WriteLine("say " + command + " true or " + command + " false"); return; }
			Engine.SendToAll(command == "focus" ? "OnApplicationFocus" : "OnApplicationPause", on);
			break;
		case "menu":
			if ((g = Engine.Find(args[0], false)) == null) { Console.WriteLine("no such object: " + args[0]); return; }
			if (!Menu(g, text)) { Console.WriteLine("no such menu item: " + text + " on " + args[0]); return; }
			break;
		case "wait":
			float seconds;
			if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { Console.WriteLine("no such time: " + rest); return; }
			Engine.Frames(seconds);
			return;
		case "show":
			Show();
			return;
		case "quit":
			Exit();
			return;
		default:
			Console.WriteLine("no such command: " + command);
			return;
		}
		Engine.Frame();
	}

	// What quitting the app does: OnApplicationQuit to every object, and the saves written.
	public static void Exit()
	{
		if (Quit) return;
		Quit = true;
		Engine.SendToAll("OnApplicationQuit", null);
		PlayerPrefs.Save();
	}

	// Runs the [ContextMenu(item)] method of a component of g, as the editor's menu does.
	public static bool Menu(GameObject g, string item)
	{
		foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
			for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var menu = (ContextMenu)Attribute.GetCustomAttribute(m, typeof(ContextMenu));
					if (menu == null || menu.menuItem != item) continue;
					try {
						m.Invoke(b, null);
					} catch (TargetInvocationException e) {
						Console.WriteLine("ERROR: " + e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
					}
					return true;
				}
		return false;
	}

	static GameObject Find(string name)
	{
		GameObject g = Engine.Find(name);
		if (g == null) Console.WriteLine("no such object: " + name);
		return g;
	}

	// An active button that can be pressed now: one whose collider, if it has one, is on. Copies
	// of one prefab share a name, so the text of a button's label names it too.
	static GameObject Button(string name)
	{
		foreach (GameObject g in Engine.Objects)
			if (g.name == name && IsButton(g)) return g;
		foreach (GameObject g in Engine.Objects)
			if (IsButton(g) && g.GetComponentInChildren<UILabel>() != null && g.GetComponentInChildren<UILabel>().text == name) return g;
		Console.WriteLine("no such button: " + name);
		return null;
	}

	static bool IsButton(GameObject g)
	{
		if (!g.activeInHierarchy || (g.GetComponent<Collider>() != null && !g.GetComponent<Collider>().enabled)) return false;
		foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>()) {
			if (b is UIButtonTween) continue;	// plays tweens for the scripts here, not for the player
			for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null
					|| t.GetMethod("OnPress", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
					return true;
		}
		return false;
	}

	// A finger put down at the screen's centre, moved in three frames to twice InputController's
	// swipe threshold in that direction, then lifted.
	static bool Swipe(string direction)
	{
		Vector2 d;
		switch (direction) {
		case "up": d = new Vector2(0f, 1f); break;
		case "down": d = new Vector2(0f, -1f); break;
		case "left": d = new Vector2(-1f, 0f); break;
		case "right": d = new Vector2(1f, 0f); break;
		default: return false;
		}
		float dpc = Screen.dpi == 0f ? Screen.width / 20f : Screen.dpi / 2.2f;
		float threshold = dpc * InputController.GetInstance().moveCmToActive * (2f - PlayerData.settingsSensitivity) * 1.25f;
		var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 at = start;
		for (int i = 0; i <= 4; i++) {
			Vector2 next = i == 0 || i == 4 ? at : new Vector2(start.x + d.x * threshold * 2f * i / 3f, start.y + d.y * threshold * 2f * i / 3f);
			var touch = new Touch();
			touch.fingerId = 0;
			touch.position = next;
			touch.deltaPosition = new Vector2(next.x - at.x, next.y - at.y);
			touch.phase = i == 0 ? TouchPhase.Began : i == 4 ? TouchPhase.Ended : TouchPhase.Moved;
			at = next;
			Input.HostTouch(touch);
			Engine.Frame();
		}
		return true;
	}

	static string Icon(string name, UISprite icon, TweenColor blink)
	{
		return !icon.gameObject.activeInHierarchy ? "" : ", " + name + (blink.enabled ? " (blinking)" : "");
	}

	// The game state, the view stack, the saved wallet, this run's figures, an open native dialog,
	// the active labels and sliders by object name and the buttons that can be pressed now.
	static void Show()
	{
		GameController game = GameController.GetInstance();
		MenuController menu = MenuController.GetInstance();
		Console.WriteLine("state: " + game.currentGameState);
		// The title lies under the stack on the home page; the stack is MenuController's own list.
		var views = new List<UIViewType>();
		foreach (UIViewComponent v in menu.views)
			if (v.viewType == UIViewType.Title && v.gameObject.activeInHierarchy) views.Add(UIViewType.Title);
		FieldInfo stack = typeof(MenuController).GetField("_viewStack", BindingFlags.Instance | BindingFlags.NonPublic);
		if (stack != null) views.AddRange((IEnumerable<UIViewType>)stack.GetValue(menu));
		else if (menu.GetTopView() != UIViewType.None) views.Add(menu.GetTopView());
		Console.WriteLine("views: " + (views.Count == 0 ? "none" : string.Join(" > ", views)));
		int coins = PlayerData.currency;
		Console.WriteLine("wallet: coins " + coins + ", gems " + PlayerData.gems);
		Console.WriteLine("items: ahead1000 " + PlayerData.utilsAhead1000 + ", ahead2500 " + PlayerData.utilsAhead2500 + ", resurrect " + PlayerData.utilsResurrect);
		Console.WriteLine("run: score " + game.currentScore + ", coins " + game.currentCoins + ", distance "
			+ (game.playerController ? game.playerController.distanceTravelled : 0) + ", stamina " + (int)Math.Ceiling(game._CurrentStamina));
		// The multiplier, the protective items' health, and the power-up icons shown (blinking when their tween runs) and the wings.
		Console.WriteLine("extras: multiplier " + game.AchievedMissionsCount + ", helmet " + game.HealthHelm + ", shield " + game.HealthShield + ", boots " + game.HealthBoots
			+ Icon("magnet", game.puMagnet, game.tc_Magnet) + Icon("invisible", game.puInvis, game.tc_Invis) + Icon("boost", game.puBoost, game.tc_Boost)
			+ (game.playerController && game.playerController.wings.activeSelf ? ", wings" : ""));
		if (Prime31.EtceteraAndroid.OpenDialog != null) Console.WriteLine("dialog: " + Prime31.EtceteraAndroid.OpenDialog);
		Console.WriteLine("labels:");
		var buttons = new List<string>();
		foreach (GameObject g in Engine.Objects) {
			if (!g.activeInHierarchy) continue;
			UILabel label = g.GetComponent<UILabel>();
			if (label != null && label.enabled && label.text != "") Console.WriteLine("  " + g.name + ": " + label.text.Replace("\n", " / "));
			UISlider slider = g.GetComponent<UISlider>();
			if (slider != null) Console.WriteLine("  " + g.name + ": slider " + slider.sliderValue.ToString(CultureInfo.InvariantCulture));
			if (IsButton(g) && !buttons.Contains(g.name)) buttons.Add(g.name);
		}
		Console.WriteLine("buttons: " + string.Join(", ", buttons));
		if (HardcodeAdController.isShowingAd) Console.WriteLine("ad: tap AdTexture to open it, AdClose to close it");
	}
}
