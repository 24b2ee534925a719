// Stand-in for the Muneris SDK (ads, billing and sign-in services): the static façade Muneris.Muneris,
// its callback registry, the settings file, cargo, the install id and the base types.
//
// Data comes from muneris.json in Application.persistentDataPath, read again on every call
// (absent file = nothing: no cargo, no takeovers, no packages):
//   {"cargo": {...any JSON object: objects become Hashtable, arrays ArrayList, numbers int (else double),
//              strings, bools, null...},
//    "takeovers": {"continuebyvideo": 1, "earncoinswithvideo": 1, "getenergybyvideo": 1, ...},
//    "packages": [{"id": "coinpack1", "name": "Coin Pack", "price": 0.99, "localPrice": "$0.99",
//                  "bundles": [{"productId": "Coins", "quantity": 1000}]}]}
// The install id is kept in the file muneris_install_id in the same folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Muneris
{
	public interface IMunerisCallback { }
	public interface ITextMessageCallback { }

	public class MunerisException : Exception
	{
		public MunerisException(string message) : base(message) { }
	}

	public class TextMessage
	{
		string text;
		public TextMessage(string text) { this.text = text; }
		public string GetText(string defaultText) { return text ?? defaultText; }
	}

	public class DeviceId
	{
		public string InstallId { get; private set; }
		public DeviceId(string installId) { InstallId = installId; }
	}

	public static class Muneris
	{
		static readonly List<IMunerisCallback> callbacks = new List<IMunerisCallback>();

		public static void AddCallback(IMunerisCallback callback)
		{
			if (!callbacks.Contains(callback))
				callbacks.Add(callback);
		}

		public static void RemoveCallback(IMunerisCallback callback)
		{
			callbacks.Remove(callback);
		}

		public static Hashtable GetCargo()
		{
			Hashtable settings = Settings();
			return settings == null ? null : settings["cargo"] as Hashtable;
		}

		public static DeviceId GetDeviceId()
		{
			string path = Path.Combine(UnityEngine.Application.persistentDataPath, "muneris_install_id");
			if (!File.Exists(path))
				File.WriteAllText(path, Guid.NewGuid().ToString("N"));
			return new DeviceId(File.ReadAllText(path).Trim());
		}

		// For tests that run several games in one process: forgets the registered callbacks
		// and makes the store unpaid again.
		public static void ResetForTests()
		{
			callbacks.Clear();
			global::Muneris.VirtualStore.VirtualStore.PayForTests(false);
		}

		// The registered callbacks of type T, copied so that a callback may add or remove callbacks.
		internal static List<T> Callbacks<T>()
		{
			List<T> list = new List<T>();
			foreach (IMunerisCallback c in callbacks.ToArray())
				if (c is T t)
					list.Add(t);
			return list;
		}

		// The whole muneris.json as a Hashtable, or null when there is no file.
		internal static Hashtable Settings()
		{
			string path = Path.Combine(UnityEngine.Application.persistentDataPath, "muneris.json");
			if (!File.Exists(path))
				return null;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				return ToValue(doc.RootElement) as Hashtable;
		}

		static object ToValue(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					table[p.Name] = ToValue(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(ToValue(item));
				return list;
			case JsonValueKind.Number:
				int i;
				if (e.TryGetInt32(out i))
					return i;
				return e.GetDouble();
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
