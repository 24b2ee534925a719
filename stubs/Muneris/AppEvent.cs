// Stand-in for the Muneris SDK's app events: each report is printed, and an event that has an
// available takeover runs that takeover on the registered takeover callbacks.
using System.Collections;
using Muneris.Takeover;

namespace Muneris.AppEvent
{
	public interface IAppEventCallback { }

	public static class AppEvents
	{
		public static void Report(string eventName)
		{
			Report(eventName, null);
		}

		public static void Report(string eventName, Hashtable parameters)
		{
			UnityEngine.Debug.Log("Muneris event: " + eventName + (parameters == null ? "" : " " + parameters.toJson()));
			TakeoverAvailability availability = Takeovers.CheckAvailability(eventName);
			if (availability == null || availability.AvailableCount <= 0)
				return;
			TakeoverEvent takeover = new TakeoverEvent(eventName);
			foreach (ITakeoverCallback c in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				c.OnTakeoverRequestStart(takeover);
			foreach (ITakeoverCallback c in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				c.OnTakeoverLoaded(takeover);
			UnityEngine.Debug.Log("Muneris takeover shown: " + eventName);
			foreach (ITakeoverCallback c in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				c.OnTakeoverDismiss(takeover);
			foreach (ITakeoverCallback c in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				c.OnTakeoveRequestEnd(takeover);
		}
	}
}
