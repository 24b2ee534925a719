// Stand-in for the Muneris SDK's takeovers (full-screen ads and videos): availability from the
// "takeovers" counts of muneris.json, and the takeover callback interface the stand-in calls.
namespace Muneris.Takeover
{
	public interface ITakeoverCallback
	{
		void OnTakeoverRequestStart(TakeoverEvent takeoverEvent);
		void OnTakeoverLoaded(TakeoverEvent takeoverEvent);
		void OnTakeoverDismiss(TakeoverEvent takeoverEvent);
		void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent);
	}

	public class TakeoverEvent
	{
		public string Event { get; private set; }
		public TakeoverEvent(string eventName) { Event = eventName; }
	}

	public class TakeoverException : MunerisException
	{
		public TakeoverException(string message) : base(message) { }
	}

	public class TakeoverAvailability
	{
		public int AvailableCount { get; private set; }
		public TakeoverAvailability(int availableCount) { AvailableCount = availableCount; }
	}

	public static class Takeovers
	{
		public static bool ShowBuiltinUI { get; set; }

		// null when muneris.json has no takeover of that name.
		public static TakeoverAvailability CheckAvailability(string eventName)
		{
			System.Collections.Hashtable settings = global::Muneris.Muneris.Settings();
			System.Collections.Hashtable takeovers = settings == null ? null : settings["takeovers"] as System.Collections.Hashtable;
			if (takeovers == null || !takeovers.ContainsKey(eventName))
				return null;
			return new TakeoverAvailability(System.Convert.ToInt32(takeovers[eventName]));
		}
	}
}
