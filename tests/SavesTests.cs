/*
 * Saved values go to PlayerPrefs encrypted with TEA, keyed by the install id, and the PlayerData
 * properties read and write through them. Restarts check that the values survive, and edits to the
 * stored strings check how coins and gems are guarded. The last test builds a version 1 save by
 * hand and checks its upgrade.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SavesTests
{
	static string InstallId { get { return Muneris.Muneris.GetDeviceId().InstallId; } }

	static string Encrypt(string value, string key) { return new TEA().Encrypt(value, key); }

	/// <summary>
	/// Decrypts a stored key with the install id, returning the plain string.
	/// </summary>
	static string Stored(string key) { return new TEA().Decrypt(PlayerPrefs.GetString(key), InstallId); }

	[Fact]
	public void SavesAreEncryptedUnderTheInstallIdAndSurviveARestart()
	{
		using (var scene = new TestScene()) {
			PlayerData.currency = 1234;
			PlayerData.gems = 56;
			PlayerData.highestScore = 789;
			PlayerData.settingsSoundVolume = 0.25f;

			// Restart keeps the PlayerPrefs, so the values must be read back from storage.
			scene.Restart();
			Assert.Equal(1234, PlayerData.currency);
			Assert.Equal(56, PlayerData.gems);
			Assert.Equal(789, PlayerData.highestScore);
			Assert.Equal(0.25f, PlayerData.settingsSoundVolume);
			Assert.Equal("789", Stored("highestScore"));
			// Decrypting with any other key gives an empty string.
			Assert.Equal("", new TEA().Decrypt(PlayerPrefs.GetString("highestScore"), "another key"));
			// The prefs file stores one key, a tab, the encrypted value and a newline per entry.
			string file = File.ReadAllText(Path.Combine(scene.DataPath, "PlayerPrefs.txt"));
			Assert.Contains("aCoins\t" + Encrypt("1234", InstallId) + "\n", file);
			Assert.DoesNotContain("\t1234\n", file);
		}
	}

	// Coins and gems count only while the value, its MD5 and the MD5 of that MD5 agree.
	[Fact]
	public void EditedCoinsOrGemsReadAsZero()
	{
		using (new TestScene()) {
			PlayerData.currency = 1000;
			PlayerData.gems = 10;
			string coins = PlayerPrefs.GetString("aCoins");

			// This is a properly encrypted value without matching hashes, so it reads as 0.
			PlayerPrefs.SetString("aCoins", Encrypt("99999", InstallId));
			Assert.Equal(0, PlayerData.currency);
			PlayerPrefs.SetString("aCoins", coins);
			Assert.Equal(1000, PlayerData.currency);
			// Replacing only the second hash breaks the chain, even though the coins and the first
			// hash are left as they were.
			PlayerPrefs.SetString("eeset", GameController.GetMd5Hash("0"));
			Assert.Equal(0, PlayerData.currency);

			PlayerPrefs.SetString("aGems", Encrypt("99", InstallId));
			Assert.Equal(0, PlayerData.gems);
			// Reading the rejected value does not rewrite what is stored.
			Assert.Equal(Encrypt("99", InstallId), PlayerPrefs.GetString("aGems"));
		}
	}

	// Over 500000000 stores 500, on a set and when an old-format balance is converted.
	[Fact]
	public void AValueOver500000000Stores500()
	{
		using (new TestScene()) {
			PlayerData.currency = 500000000;
			Assert.Equal(500000000, PlayerData.currency);
			PlayerData.currency = 500000001;
			Assert.Equal(500, PlayerData.currency);
			PlayerData.gems = 600000000;
			Assert.Equal(500, PlayerData.gems);

			// Removing the hash and writing the old availableCoins key makes the next read convert
			// the old balance.
			PlayerPrefs.DeleteKey("cCoins");
			PlayerPrefs.SetString("availableCoins", Encrypt("600000000", InstallId));
			Assert.Equal(500, PlayerData.currency);
			Assert.Equal("500", Stored("aCoins"));
			// The conversion stores the capped value of 500 and writes a new hash.
			Assert.True(PlayerPrefs.HasKey("cCoins"));
		}
	}

	[Fact]
	public void AVersion1SaveIsConvertedFromTheDeviceIdToTheInstallId()
	{
		using (var scene = new TestScene()) {
			string device = SystemInfo.deviceUniqueIdentifier;
			string hash = GameController.GetMd5Hash("1234");
			// The save is rebuilt as version 1, keyed by the device's unique identifier.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetString("saveVersion", "1");
			PlayerPrefs.SetString("highestScore", Encrypt("777", device));
			PlayerPrefs.SetString("aCoins", Encrypt("1234", device));
			// The coin hash is the MD5 of the value, and eeset is the MD5 of that hash.
			PlayerPrefs.SetString("cCoins", hash);
			PlayerPrefs.SetString("eeset", GameController.GetMd5Hash(hash));

			scene.Restart();
			// Loading re-keys every value to the install id and marks the save as version 2.
			Assert.Equal("2", PlayerPrefs.GetString("saveVersion"));
			Assert.Equal(777, PlayerData.highestScore);
			Assert.Equal(1234, PlayerData.currency);
			Assert.Equal("1234", Stored("aCoins"));
		}
	}
}
