using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start of the game: does the engine's part and no more. It fills the table assets, registers
/// the scenes, loads Login, runs frames in real time and turns each command line into what the
/// engine or NGUI would do (a touch, a drag, typing, a key, an inspector-wired button).
/// </summary>
public static class Host
{
	static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

	public static int Main(string[] InArgs)
	{
		if (InArgs.Length < 2)
		{
			Console.Error.WriteLine("Usage: Player SERVER_URL PLAYERPREFS_FILE [DEVICE_ID]");
			return 2;
		}
		if (InArgs.Length > 2)
			SystemInfo.deviceUniqueIdentifier = InArgs[2];
		Boot(InArgs[0], InArgs[1]);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string line; (line = Console.ReadLine()) != null;)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!Engine.QuitRequested && !lines.IsCompleted)
		{
			string line;
			if (lines.TryTake(out line))
				Run(line);
			else
				Frame();
		}
		return 0;
	}

	/// <summary>
	/// A new start of the game against the server at InServerURL, its settings kept in InPrefsFile.
	/// </summary>
	public static void Boot(string InServerURL, string InPrefsFile)
	{
		Engine.Reset();
		Engine.PlayerPrefsPath = InPrefsFile;

		List<TGTableBase> tables = new List<TGTableBase>
		{
			ScriptableObject.CreateInstance<TGArtifactTable>(), ScriptableObject.CreateInstance<TGBasecampTable>(),
			ScriptableObject.CreateInstance<TGBuildingsTable>(), ScriptableObject.CreateInstance<TGLevelrewardTable>(),
			ScriptableObject.CreateInstance<TGMagicshopTable>(), ScriptableObject.CreateInstance<TGPlanetconstTable>(),
			ScriptableObject.CreateInstance<TGPvprewardTable>(), ScriptableObject.CreateInstance<TGShopTable>(),
		};
		foreach (TGTableBase table in tables)
			table.PopulateDataTable();
		Scenes.Tables = tables;
		Scenes.ServerURL = InServerURL;

		Engine.RegisterScene("Login", Scenes.BuildLogin);
		Engine.RegisterScene("Main", Scenes.BuildMain);
		Engine.RegisterScene("Battle", Scenes.BuildBattle);
		// The first frame loads Login, the second runs its Start.
		SceneManager.LoadScene("Login");
		Frame();
		Frame();
	}

	public static void Frame()
	{
		Engine.Step();
		Thread.Sleep(15);
	}

	public static void Wait(double InSeconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		do
			Frame();
		while (clock.Elapsed.TotalSeconds < InSeconds && !Engine.QuitRequested);
	}

	/// <summary>
	/// Runs one command line of the README (click, drag, type, key, send, wait, show).
	/// </summary>
	public static void Run(string InLine)
	{
		Console.WriteLine("> " + InLine);
		string[] words = InLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		try
		{
			switch (words[0])
			{
				case "click":
					Find(words[1], words.Length > 2 ? int.Parse(words[2]) : 1)?.SendMessage("OnClick");
					Frame();
					break;
				case "drag":
					Find(words[1], 1)?.SendMessage("OnDrag", new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)));
					Frame();
					break;
				case "type":
					GameObject input = Find(words[1], 1);
					if (input != null)
						input.GetComponent<UIInput>().value = string.Join(" ", words.Skip(2));
					break;
				case "key":
					Engine.PressKey(Enum.Parse<KeyCode>(words[1], true));
					Frame();
					break;
				case "send":
					Console.WriteLine(Send(words[1], words[2], words.Skip(3).ToArray()));
					Frame();
					break;
				case "wait":
					Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "show":
					Show();
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine("bad command: " + e.Message);
		}
	}

	static GameObject Find(string InName, int InNth)
	{
		GameObject found = Engine.Objects.Where(go => go.name == InName && go.activeInHierarchy).ElementAtOrDefault(InNth - 1);
		if (found == null)
			Console.WriteLine("no active object " + InName + " #" + InNth);
		return found;
	}

	/// <summary>
	/// What a button wired in the inspector does: calls a public method of the game's type on its
	/// Instance (or a static one) with the arguments converted to its parameter types, or reads a
	/// field or property. Only the game's own types are reachable.
	/// </summary>
	public static string Send(string InType, string InMember, string[] InArgs)
	{
		Type type = typeof(PLData).Assembly.GetType(InType);
		if (type == null)
			return "no type " + InType;
		MemberInfo member = type.GetMember(InMember, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => !(m is MethodInfo method) || method.GetParameters().Length == InArgs.Length);
		PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
		// A destroyed Instance, from a scene that has gone, is no instance.
		UnityEngine.Object target = instance == null ? null : instance.GetValue(null) as UnityEngine.Object;
		bool isStatic = member is MethodInfo m1 ? m1.IsStatic : member is FieldInfo f1 ? f1.IsStatic : member is PropertyInfo p1 && p1.GetMethod.IsStatic;
		if (member != null && !isStatic && target == null)
			return "no " + InType + ".Instance in this scene";
		try
		{
			switch (member)
			{
				case MethodInfo method:
					object[] args = method.GetParameters().Select((p, i) => TypeDescriptor.GetConverter(p.ParameterType).ConvertFromInvariantString(InArgs[i])).ToArray();
					object result = method.Invoke(isStatic ? null : target, args);
					return method.ReturnType == typeof(void) ? "done" : Format(result);
				case FieldInfo field:
					return Format(field.GetValue(isStatic ? null : target));
				case PropertyInfo property:
					return Format(property.GetValue(isStatic ? null : target));
			}
		}
		catch (TargetInvocationException e)
		{
			return e.InnerException.ToString();
		}
		return "no member " + InType + "." + InMember + " taking " + InArgs.Length + " argument(s)";
	}

	static string Format(object InValue)
	{
		if (InValue == null)
			return "null";
		if (InValue is UnityEngine.Object unityObject)
			return unityObject.name;
		if (InValue is string || InValue is IConvertible || InValue is TimeSpan)
			return Convert.ToString(InValue, CultureInfo.InvariantCulture);
		try
		{
			return JsonSerializer.Serialize(InValue, s_JsonOptions);
		}
		catch (Exception e) when (e is JsonException || e is NotSupportedException || e is InvalidOperationException)
		{
			return InValue.ToString();
		}
	}

	/// <summary>
	/// The scene's name, then every active label and sprite: "path: text" or "path: [sprite] fill".
	/// </summary>
	public static void Show()
	{
		Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
		foreach (GameObject root in Engine.Objects.Where(go => go.transform.parent == null).ToArray())
			foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
			{
				string path = t.name;
				for (Transform p = t.parent; p != null; p = p.parent)
					path = p.name + "/" + path;
				UILabel label = t.GetComponent<UILabel>();
				UISprite sprite = t.GetComponent<UISprite>();
				if (label != null)
					Console.WriteLine(path + ": " + label.text);
				if (sprite != null)
					Console.WriteLine(path + ": [" + sprite.spriteName + "] " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
			}
	}
}
