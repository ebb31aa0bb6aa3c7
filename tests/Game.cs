using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the Player does, against the server stand-in started in-process on a free port,
/// with PlayerPrefs in a temporary file and a device id of the test's own.
/// </summary>
static class Game
{
	static readonly int Port = FreePort();
	static GameServer Server;
	public static string URL { get { return "http://127.0.0.1:" + Port + "/"; } }

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static string NewDevice() { return Guid.NewGuid().ToString("N"); }

	/// <summary>
	/// A new start of the program; returns the PlayerPrefs file, new unless one is given.
	/// </summary>
	public static string Boot(string InDevice, string InPrefs = null)
	{
		if (Server == null)
		{
			Server = new GameServer(Port);
			Server.Start();
		}
		SystemInfo.deviceUniqueIdentifier = InDevice;
		// A new process would start without the store that an earlier start initialized.
		typeof(PLInAppPurchaser).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		string prefs = InPrefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".prefs");
		Host.Boot(URL, prefs);
		return prefs;
	}

	public static void Run(params string[] InLines)
	{
		foreach (string line in InLines)
			Host.Run(line);
	}

	/// <summary>
	/// Runs frames until the condition holds; fails after twenty seconds.
	/// </summary>
	public static void Until(Func<bool> InCondition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!InCondition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out");
			Host.Frame();
		}
	}

	public static string Capture(Action InAction)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			InAction();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	public static GameObject Find(string InName)
	{
		foreach (GameObject go in Engine.Objects)
			if (go.name == InName && go.activeInHierarchy)
				return go;
		return null;
	}

	public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	/// <summary>
	/// Guest login on a new device and a player created with InName: ends in the Main scene.
	/// </summary>
	public static string NewPlayer(string InName, string InDevice = null)
	{
		string prefs = Boot(InDevice ?? NewDevice());
		Run("click Guest_Login");
		Until(() => Find("SpriteNew(Clone)") != null);
		Run("click SpriteNew(Clone)", "type SpriteName " + InName, "send PLLoginUI OnLogin");
		Until(() => Scene == "Main" && PLData.Instance.IsLogin);
		return prefs;
	}

	public static string Label(string InName)
	{
		return Find(InName).GetComponent<UILabel>().text;
	}
}
