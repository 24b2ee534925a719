// The referral screen: the player's code, submitting friends' codes, the rewards and the daily rolls.
// The connection test's pings go through WWW_HOST to a listener on this machine.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ReferralTests
{
	/// <summary>
	/// This is the message the screen shows for any code it rejects.
	/// </summary>
	const string Invalid = "The referral code is invalid.";

	// Points WWW_HOST at a free localhost port; when online, a listener there answers every ping.
	sealed class Network : IDisposable
	{
		/// <summary>
		/// The listener is only started when the network is online.
		/// </summary>
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// The listener's background loop sets this on every request it answers, so Start can wait
		/// for the first ping.
		/// </summary>
		readonly ManualResetEventSlim pinged = new ManualResetEventSlim();
		/// <summary>
		/// The previous WWW_HOST is kept so that Dispose can put it back.
		/// </summary>
		readonly string wasHost = Environment.GetEnvironmentVariable("WWW_HOST");

		public Network(bool online)
		{
			// Port 0 lets the system pick a free port. The probe is stopped at once so that the
			// HttpListener, or nothing at all when offline, can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:" + port);
			// When offline, WWW_HOST still names the port but nothing listens there, so pings
			// fail.
			if (!online) return;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// Each request gets an empty response. GetContext throws once the listener stops, and
			// the catch ends the loop.
			Task.Run(() => {
				try {
					while (true) {
						HttpListenerContext c = listener.GetContext();
						c.Response.Close();
						pinged.Set();
					}
				} catch (Exception) { }
			});
		}

		// Starts the scene and runs frames until the first ping has come back.
		public TestScene Start()
		{
			var scene = new TestScene();
			// This waits up to 5 s. When offline, no ping arrives, so the wait simply times out.
			pinged.Wait(5000);
			// The controller's private IsThereConnection field is read by reflection, since it has
			// no public accessor here.
			var connected = typeof(ReferralController).GetField("IsThereConnection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			// This allows up to 250 passes of 20 ms real time plus 0.04 s game time. Offline,
			// IsListening is false, so all 250 passes run.
			for (int i = 0; i < 250 && !(listener.IsListening && (bool)connected.GetValue(Referral)); i++) {
				Thread.Sleep(20);
				scene.Run("wait 0.04");
			}
			return scene;
		}

		public void Dispose()
		{
			// The listener is stopped only if it was started, which is the online case.
			if (listener.IsListening) listener.Stop();
			Environment.SetEnvironmentVariable("WWW_HOST", wasHost);
		}
	}

	static ReferralController Referral { get { return ReferralController.GetInstance(); } }

	/// <summary>
	/// True when Engine.Find returns an object by that name.
	/// </summary>
	static bool Active(string name) { return Engine.Find(name) != null; }

	[Fact]
	public void AFriendsCodeAddsAFriendAndPaysTheFirstReward()
	{
		using (var net = new Network(true))
		using (TestScene scene = net.Start()) {
			string shown = scene.Run("click Referral", "show");
			Assert.Contains("ReferralCode: " + PlayerData.referralCode, shown);
			// A fresh player has no friends, so no count is shown and the prompt to enter a code
			// is displayed.
			Assert.DoesNotContain("FriendCount", shown);
			Assert.Contains("CodeEnterLabel", shown);

			shown = scene.Run("type ReferralCodeInput 1BA2B3", "show");
			Assert.Contains("views: Title > Referral > Referral_success", shown);
			Assert.Contains("FriendCount: 1", shown);
			Assert.Contains("CodeEnteredLabel", shown);
			Assert.DoesNotContain("CodeEnterLabel", shown);
			// The first friend pays 500 coins, which is the player's whole balance from zero.
			Assert.Contains("RewardAmount: 500", shown);
			Assert.Equal(500, PlayerData.currency);
			Assert.True(Active("RewardReached1"));
			Assert.False(Active("RewardReached2"));

			// The same code is refused a second time, and the friend count stays at 1.
			Assert.Contains(Invalid, scene.Run("type ReferralCodeInput 1BA2B3"));
			Assert.Equal(1, PlayerData.referredFriends);
		}
	}

	[Fact]
	public void OfflineThePlayerIsToldToConnect()
	{
		using (var net = new Network(false))
		using (TestScene scene = net.Start()) {
			// This is the context menu that sets the friend count, which leaves it at 0.
			scene.Run("menu ReferralCodeInput Set friend num");
			Assert.Contains("Please ensure you are connected to the Internet", scene.Run("type ReferralCodeInput 1BA2B3"));
			Assert.Equal(0, PlayerData.referredFriends);
		}
	}

	[Fact]
	public void TheCodeComesFromTheInstallIdAndOnlyOtherValidNewCodesPass()
	{
		using (var net = new Network(true))
		using (TestScene scene = net.Start()) {
			string id = Muneris.Muneris.GetDeviceId().InstallId;
			int sum = 0;
			// This sums the first five hex digits of the install id.
			for (int i = 0; i < 5; i++) sum += Convert.ToInt32(id.Substring(i, 1), 16);
			// The code is the id's first digit, then the sum mod 16, then digits 2 to 5. For
			// example, with the digits 1, A, 2, B, 3 the sum is 27, which mod 16 is 11, giving B
			// and the code 1BA2B3.
			string own = (id.Substring(0, 1) + (sum % 16).ToString("X") + id.Substring(1, 4)).ToUpper();
			Assert.Equal(own, PlayerData.referralCode);
			// The "code" menu reports the code with True and leaves it unchanged.
			Assert.Contains(own + " True", scene.Run("menu ReferralCodeInput code"));
			Assert.Equal(own, PlayerData.referralCode);

			scene.Run("menu ReferralCodeInput Set friend num");
			// Each of these is refused: the player's own code in both cases, a wrong second digit,
			// a code too short, a code too long, and a non-hex G.
			foreach (string code in new[] { own, own.ToLower(), "1CA2B3", "1BA2B", "1BA2B30", "1BA2BG" })
				Assert.Contains(Invalid, scene.Run("type ReferralCodeInput " + code));
			Assert.Equal(0, PlayerData.referredFriends);

			// 2C1234 fits the same construction (2+1+2+3+4 = 12 = C). It is accepted once and
			// refused on the second try.
			Assert.DoesNotContain(Invalid, scene.Run("type ReferralCodeInput 2C1234"));
			Assert.Contains(Invalid, scene.Run("type ReferralCodeInput 2C1234"));
			Assert.Equal(1, PlayerData.referredFriends);
		}
	}

	[Fact]
	public void ASubmittedCodePaysOnlyTheRewardAtTheNewCount()
	{
		using (var net = new Network(true))
		using (TestScene scene = net.Start()) {
			PlayerData.referredFriends = 2;
			// Starting from 2 friends, the third pays 1 gem and opens the success view.
			Assert.Contains("Referral_success", scene.Run("type ReferralCodeInput 1BA2B3"));
			Assert.Equal(1, PlayerData.gems);
			Assert.DoesNotContain("Referral_success", scene.Run("type ReferralCodeInput 2C1234"));
			Assert.Equal(4, PlayerData.referredFriends);
			// The fourth friend pays nothing, and the first friend's 500 coins are not paid in
			// hindsight.
			Assert.Equal(1, PlayerData.gems);
			Assert.Equal(0, PlayerData.currency);
		}
	}

	[Fact]
	public void DailyRollsPayEveryCrossedRewardAndStopAtTwenty()
	{
		using (var net = new Network(true))
		using (TestScene scene = net.Start()) {
			scene.Run("click Referral");
			PlayerData.referredFriends = 0;
			// These fixed chances make the emulated roll's outcome certain.
			Referral.chanceReferral = new float[] { 0f, 0f, 0f, 1f };
			string shown = scene.Run("menu ReferralCodeInput Emulate add friend", "show");
			Assert.Equal(6, PlayerData.referredFriends);
			Assert.Contains("FriendCount: 6", shown);
			// Going from 0 to 6 friends pays every reward crossed: 500 coins, 1 gem and the
			// Puppy_Cos_1 costume, with only the first three reward marks lit.
			Assert.Equal(500, PlayerData.currency);
			Assert.Equal(1, PlayerData.gems);
			Assert.True(PlayerData.getCharacterUnlocked("Puppy_Cos_1"));
			Assert.True(Active("RewardReached3"));
			Assert.False(Active("RewardReached4"));

			PlayerData.referredFriends = 18;
			Referral.chanceReferral = new float[] { 0f, 0f, 0f, 0f, 1f };
			scene.Run("menu ReferralCodeInput Emulate add friend");
			// The count stops at 20. The rewards crossed on the way add 5 gems, and no coins.
			Assert.Equal(20, PlayerData.referredFriends);
			Assert.Equal(6, PlayerData.gems);
			Assert.Equal(500, PlayerData.currency);
		}
	}

	[Fact]
	public void TheContextMenusDoWhatTheySay()
	{
		using (var net = new Network(true))
		using (TestScene scene = net.Start()) {
			// The Success menu switches the view from none to the success view.
			Assert.Contains("None -> Referral_success", scene.Run("menu ReferralCodeInput Success"));
			scene.Run("menu ReferralCodeInput Set friend num");
			Assert.Equal(0, PlayerData.referredFriends);

			// Shared and last checked three days ago: only test mode makes the title screen roll.
			PlayerData.referralCodeShared = true;
			PlayerData.lastTimeCheckReferral = DateTime.Now.AddDays(-3).ToString();
			Referral.chanceReferral = new float[] { 0f, 1f };
			scene.Run("wait 1");
			// Without test mode, a second of title-screen time adds no friends.
			Assert.Equal(0, PlayerData.referredFriends);
			scene.Run("menu ReferralCodeInput Test");
			// The Test menu makes the roll happen, adding 3 friends.
			Assert.Equal(3, PlayerData.referredFriends);
		}
	}
}
