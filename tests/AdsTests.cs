/*
 * Tests of the game's ad, takeover-video, offer and event-reporting features, each driven through
 * a TestScene that runs command strings and returns what the game printed. Ad units are declared
 * in a settings JSON passed to the scene. Their images download through WWW, which PngServer
 * redirects to a local listener by setting WWW_HOST. The server is created before the scene, so
 * the variable is set before the scene can start a download, and WaitForAds runs frames until the
 * downloads land. Static game state such as PlayerPrefs counters and
 * MunerisCallback.watchedEarnCoinsVideoAd carries across scenes, so tests set what they depend on.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class AdsTests
{
	[Fact]
	public void TitleAdShowsOpensItsLinkAndHidesAtItsCap()
	{
		using (new PngServer())
		using (var scene = new TestScene(Settings(Ad("ad1", "40x20", 1)))) {
			WaitForAds(scene, "ad1");
			// The [^\n]* in the pattern keeps the match on the one "buttons:" line of the show
			// output.
			Assert.Matches("buttons:[^\n]*HardcodeAd", scene.Run("click Options", "click MainMenu", "show"));

			string shown = scene.Run("click HardcodeAd", "show");
			Assert.Contains("views: Title > HardcodeAdBlackOut", shown);
			Assert.DoesNotMatch("buttons:[^\n]*HardcodeAd", shown);
			// Each display adds one to the PlayerPrefs counter named
			// HARDCODEAD_<id>_TimesDisplayed, which is the count the max_display cap is checked
			// against.
			Assert.Equal(1, PlayerPrefs.GetInt("HARDCODEAD_ad1_TimesDisplayed"));
			// The expected scale is the image size divided by five: the 40x20 image gives 8 by 4.
			Assert.Equal(new Vector3(8, 4, 0), Engine.Find("AdTexture").transform.localScale);

			// With the pointer's collider set to the ad texture, a TapToStart click must not start
			// the run while the ad is up. The collider is cleared straight after so later commands
			// are not routed to it.
			Physics.HostPointerCollider = Engine.Find("AdTexture").GetComponent<Collider>();
			scene.Run("click TapToStart");
			Physics.HostPointerCollider = null;
			Assert.Equal(GameController.gameState.startMenu, GameController.GetCurrentGameState());

			shown = scene.Run("tap AdTexture", "show");
			Assert.Contains("OpenURL: https://example.com/ad1", shown);
			Assert.Contains("views: Title\n", shown);

			// Even with the counter reset below the cap of 1, the Show Ad debug GUI button shows
			// nothing and leaves the counter at 0.
			PlayerPrefs.SetInt("HARDCODEAD_ad1_TimesDisplayed", 0);
			scene.Run("gui Show Ad");
			Assert.False(HardcodeAdController.isShowingAd);
			Assert.Equal(0, PlayerPrefs.GetInt("HARDCODEAD_ad1_TimesDisplayed"));
		}
	}

	[Fact]
	public void AdChoicePrefersAnotherAdUnderItsCapAndRenewsAChangedImage()
	{
		using (new PngServer())
		using (var scene = new TestScene(Settings(Ad("a", "40x20", 2) + "," + Ad("b", "10x10", 1) + "," + Ad("zero", "10x10", 0)))) {
			WaitForAds(scene, "a", "b");
			Assert.False(HardcodeAdController.IsAdAvailable(""));
			Assert.False(HardcodeAdController.IsAdAvailable("missing"));
			Assert.False(HardcodeAdController.IsAdAvailable("zero"));

			Show(scene, "b");
			Assert.False(HardcodeAdController.IsAdAvailable("b"));
			// b has reached 1 of 1, so a is chosen. After a's first show it stands at 1 of 2 and
			// is still chosen.
			Assert.Equal("a", HardcodeAdController.GetAvailableAD());
			Show(scene, "a");
			Assert.Equal("a", HardcodeAdController.GetAvailableAD());
			PlayerPrefs.SetInt("HARDCODEAD_b_TimesDisplayed", 0);
			// With b's counter reset, b is chosen again although a is also under its cap.
			Assert.Equal("b", HardcodeAdController.GetAvailableAD());
			Show(scene, "b");
			Show(scene, "a");
			// a is at 2 of 2 and b at 1 of 1, so no unit is available and the empty string is
			// returned.
			Assert.Equal("", HardcodeAdController.GetAvailableAD());
			HardcodeAdController.ShowAd("a");
			Assert.False(HardcodeAdController.isShowingAd);
			Assert.Equal(2, PlayerPrefs.GetInt("HARDCODEAD_a_TimesDisplayed"));

			// A new image and no cap: the unit is downloaded again.
			File.WriteAllText(Path.Combine(scene.DataPath, "muneris.json"), Settings(Ad("a", "20x40", -1)));
			// Regaining focus makes the game pick up the rewritten settings file.
			scene.Run("focus true");
			WaitForAds(scene, "a");
			Show(scene, "a");
			// The new 20x40 image gives a scale of 4 by 8.
			Assert.Equal(new Vector3(4, 8, 0), Engine.Find("AdTexture").transform.localScale);
		}
	}

	[Fact]
	public void VideoTakeoversUnlockTheFirstTierDrawAndRefillEnergy()
	{
		using (var scene = new TestScene(Settings("", "{\"earncoinswithvideo\": 1, \"getenergybyvideo\": 1}"))) {
			// The flag is static and outlives a scene, so it is reset first.
			MunerisCallback.watchedEarnCoinsVideoAd = false;
			Assert.Matches("buttons:[^\n]*EarnCoins", scene.Run("click TapToStart", "wait 20", "show"));
			string shown = scene.Run("click EarnCoins", "show");
			Assert.DoesNotMatch("buttons:[^\n]*EarnCoins", shown);
			Assert.Matches("buttons:[^\n]*WinPrize", shown);
			// Three one-outcome tables make the draw predictable: 1000 coins minus the 500 draw
			// cost plus 10 gives 510, so the draw after the earn-coins video used the first table.
			DailyBonusController.GetInstance().bonusAdditionalCoinsMapping = new[] { Coins(10), Coins(20), Coins(30) };
			PlayerData.currency = 1000;
			scene.Run("click WinPrize", "click ConfirmWinPrize", "wait 4");
			Assert.Equal(510, PlayerData.currency);

			// The -1 sentinel shows whether OnEnergyChanged fired at all; the handler is removed
			// again so it does not outlive the test.
			int energy = -1;
			Action<int> seen = e => energy = e;
			PlayerData.OnEnergyChanged += seen;
			MenuController.GetInstance().AddView(UIViewType.AddEnergy);
			shown = scene.Run("click EnergyVideo", "show");
			PlayerData.OnEnergyChanged -= seen;
			Assert.Equal(5, energy);
			Assert.Contains("views: Title\n", shown);
			Assert.Contains("dialog:  | Energy received | [OK]", shown);
			scene.Run("answer OK");
		}
	}

	[Fact]
	public void OffersSupportMoreAppsAndFeaturedReportAndOffersFollowTheTakeovers()
	{
		using (var scene = new TestScene(Settings("", "{\"offers\": 1}"))) {
			Assert.True(MunerisController.GetInstance().HasOffers());
			string log = scene.Run("click FreeCoins", "click Options", "click CustomerSupport", "click MoreApps");
			foreach (string e in new[] { "offers", "featured", "customersupport", "moreapps" })
				Assert.Contains("Muneris event: " + e + "\n", log);
			File.WriteAllText(Path.Combine(scene.DataPath, "muneris.json"), Settings("", "{\"offers\": 0}"));
			// No frame runs between the write and this check, so HasOffers follows the file as
			// soon as it changes.
			Assert.False(MunerisController.GetInstance().HasOffers());
		}
	}

	// Every third promo is reported; featured on options is reported each time and not counted.
	[Fact]
	public void EveryThirdPromoIsReported()
	{
		using (var scene = new TestScene()) {
			// Two Store visits are not enough for a promo report, while each Options visit reports
			// featured.
			string first = scene.Run("click Store", "click MainMenu", "click Options", "click MainMenu", "click Store", "click MainMenu");
			Assert.DoesNotContain("promo", first);
			Assert.Contains("Muneris event: featured", first);
			// The third Store visit reports promo1.
			Assert.Contains("Muneris event: promo1", scene.Run("click Store"));
			// With showPromo off, further Store visits report no promo, including the three visits
			// that would reach the next third.
			MunerisController.GetInstance().showPromo = false;
			Assert.DoesNotContain("promo", scene.Run("click MainMenu", "click Store", "click MainMenu", "click Store", "click MainMenu", "click Store"));
		}
	}

	[Fact]
	public void ReportedEventsWaitForAViewOutsideTheTitleAndPauseOrQuitFlushesThem()
	{
		using (var scene = new TestScene()) {
			MunerisController muneris = MunerisController.GetInstance();
			muneris.Report("queued");
			// An event reported while only the title is showing is held back.
			Assert.DoesNotContain("queued", scene.Run("wait 1"));
			Assert.Contains("Muneris event: queued", scene.Run("click DailyBonus", "wait 0.2"));

			scene.Run("click MainMenu");
			muneris.Report("first");
			muneris.Report("second", new Hashtable { { "n", "1" } });
			muneris.Report("third");
			Assert.DoesNotContain("third", scene.Run("wait 1"));
			// A pause flushes the held events in the order the pattern requires: third, then
			// first, then second with its parameters.
			Assert.Matches("event: third\n[\\s\\S]*event: first\n[\\s\\S]*event: second ", scene.Run("pause true", "wait 0.1"));

			muneris.Report("last");
			scene.Run();
			// OnApplicationQuit sent to every object flushes the last event; Printed holds the
			// output gathered so far.
			Engine.SendToAll("OnApplicationQuit", null);
			Assert.Contains("Muneris event: last", scene.Printed);
		}
	}

	/// <summary>
	/// Settings("") gives {"cargo": {"hardcode_ads_full": {}}, "takeovers": {}}, so the scene has
	/// no ad units and no takeovers.
	/// </summary>
	static string Settings(string ads, string takeovers = "{}")
	{
		return "{\"cargo\": {\"hardcode_ads_full\": {" + ads + "}}, \"takeovers\": " + takeovers + "}";
	}

	static string Ad(string id, string size, int maxDisplay)
	{
		// The image path names its size (for example "40x20.png"), and PngServer turns that name
		// into a PNG header of that size.
		return "\"" + id + "\": {\"img\": \"http://ads.example.com/" + size + ".png\", \"url\": \"https://example.com/" + id + "\", \"max_display\": " + maxDisplay + "}";
	}

	static DailyBonusController.AdditionalCoinsMapping Coins(int coins)
	{
		return new DailyBonusController.AdditionalCoinsMapping { bonusCoins = new[] { coins }, bonusCoinsChances = new[] { 1f } };
	}

	// Runs frames until the downloads have made these ads available.
	static void WaitForAds(TestScene scene, params string[] ids)
	{
		// At most 200 rounds: each sleeps 10 ms of real time so the HTTP requests can complete,
		// then advances 0.05 s of game time. The loop gives up silently, and the assertions that
		// follow catch a unit that never became available.
		for (int i = 0; i < 200 && !Array.TrueForAll(ids, HardcodeAdController.IsAdAvailable); i++) {
			Thread.Sleep(10);
			scene.Run("wait 0.05");
		}
	}

	static void Show(TestScene scene, string id)
	{
		// Showing the ad must raise isShowingAd, and tapping AdClose must clear it. Each show adds
		// one to the unit's display counter.
		HardcodeAdController.ShowAd(id);
		Assert.True(HardcodeAdController.isShowingAd);
		scene.Run("tap AdClose");
		Assert.False(HardcodeAdController.isShowingAd);
	}

	// Serves, on a free localhost port set as WWW_HOST, a PNG header of the size its path names
	// ("/40x20.png"); other paths (the game's connection pings) an empty page.
	sealed class PngServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();

		public PngServer()
		{
			// Binding to port 0 makes the system pick a free port. The probe is stopped so the
			// HttpListener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string host = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://" + host + "/");
			listener.Start();
			Environment.SetEnvironmentVariable("WWW_HOST", host);
			// Requests are served in the background while the test runs.
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (true) {
				HttpListenerContext c;
				// Once Dispose closes the listener, GetContextAsync throws and the loop ends.
				try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
				// "/40x20.png" becomes "40x20" and then ["40", "20"]; any other path fails the
				// checks below and gets an empty body.
				string[] size = Path.GetFileNameWithoutExtension(c.Request.Url.AbsolutePath).Split('x');
				int width, height;
				if (size.Length == 2 && int.TryParse(size[0], out width) && int.TryParse(size[1], out height)) {
					byte[] png = new byte[33];
					new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(png, 0);
					BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
					BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
					c.Response.OutputStream.Write(png, 0, png.Length);
				}
				c.Response.Close();
			}
		}

		public void Dispose()
		{
			// Clearing WWW_HOST sends later downloads to their own URLs again.
			Environment.SetEnvironmentVariable("WWW_HOST", null);
			listener.Close();
		}
	}
}
