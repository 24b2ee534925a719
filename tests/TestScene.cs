// The host's scene for tests: a fresh data folder each, the same Scene.Build and Commands the
// host uses, and what the game printed since the last call.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class TestScene : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter _console = Console.Out;
	readonly StringWriter _output = new StringWriter();

	// munerisJson, when given, is written as the Muneris settings file before the scene starts.
	public TestScene(string munerisJson = null)
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("RANDOM_SEED", "7");
		// The game pings fixed public hosts: tests send every request to this machine (a closed port
		// unless a test serves one).
		if (Environment.GetEnvironmentVariable("WWW_HOST") == null)
			Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:9");
		if (munerisJson != null)
			File.WriteAllText(Path.Combine(DataPath, "muneris.json"), munerisJson);
		Console.SetOut(_output);
		Start();
	}

	void Start()
	{
		Engine.Reset();
		// A fresh process's statics: the shop leaves its referral handler attached when the referral
		// controller goes first in the scene's teardown.
		ReferralController.OnReferralSuccess = null;
		Muneris.Muneris.ResetForTests();
		Scene.Build();
	}

	// Runs the commands as the host would and returns what was printed meanwhile.
	public string Run(params string[] lines)
	{
		_output.GetStringBuilder().Clear();
		foreach (string line in lines)
			Commands.Run(line);
		return _output.ToString();
	}

	// What the game printed since the last Run.
	public string Printed { get { return _output.ToString(); } }

	// Quits the game (saves written) and starts it again on the same data folder.
	public void Restart()
	{
		Engine.SendToAll("OnApplicationQuit", null);
		Start();
	}

	public GameController Game { get { return GameController.GetInstance(); } }

	public void Dispose()
	{
		Engine.Reset();
		Console.SetOut(_console);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
