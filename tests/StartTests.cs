/*
 * Checks that a fresh scene opens on the title screen, and that Restart reloads the saved coins
 * and referral code from the same data folder.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartsOnTheTitleScreenAndASecondStartReadsTheSaves()
	{
		using (var scene = new TestScene()) {
			string shown = scene.Run("show");
			Assert.Contains("state: startMenu", shown);
			Assert.Contains("Version: v1.0", shown);
			Assert.Contains("TapToStart", shown);
			// Read before the restart so that the reloaded code can be compared.
			string code = PlayerData.referralCode;
			scene.Run("menu GameController Add Coins");
			Assert.Equal(50000, PlayerData.currency);

			scene.Restart();
			Assert.Equal(50000, PlayerData.currency);
			Assert.Equal(code, PlayerData.referralCode);
			Assert.Contains("state: startMenu", scene.Run("show"));
		}
	}
}
