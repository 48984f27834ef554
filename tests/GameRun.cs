using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using elvevo.social;
using SmartLocalization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, in this one test process: PlayerPrefs and the game server's
/// data live in a temporary folder shared by all tests, and what a new process would have fresh
/// (start-up flags, the stand-ins' static event handlers, the timers) is put back first.
/// </summary>
static class GameRun
{
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Settings()
	{
		Directory.CreateDirectory(Folder);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Folder, "playerprefs.txt"));
		Environment.SetEnvironmentVariable("COTC_DATA_FILE", Path.Combine(Folder, "cotc-server.json"));
	}

	/// <summary>
	/// The first scene, start-up, then the game scene with its home screen ready for input.
	/// </summary>
	public static void Start(bool signInFails = false)
	{
		Environment.SetEnvironmentVariable("SOCIAL_SIGNIN_FAIL", signInFails ? "1" : null);
		SignInStandIn.Reset();
		foreach (Type t in typeof(Engine).Assembly.GetTypes())
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !t.ContainsGenericParameters)
				{
					f.SetValue(null, null);
				}
			}
		}
		SetStatic(typeof(InAppPurchase), "__initialized", false);
		SetStatic(typeof(InAppPurchase), "products", null);
		SocialInitializer.primaryStatus = SocialInitializer.PrimaryStatus.notConnected;
		SocialInitializer.facebookStatus = SocialInitializer.FacebookStatus.notConnected;
		foreach (string name in new[] { "Cloud", "Gamer", "GamerProfile", "cotcGameObject", "isLogged", "isOldUser", "newUserChecked" })
		{
			FieldInfo f = typeof(ClanOfTheCloudUtil).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}
		GameStatic.autoReplayAtStart = false;
		GameStatic.isPlaying = false;
		foreach (FieldInfo f in typeof(GameStatic).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			if (f.FieldType == typeof(GTimer))
			{
				typeof(GTimer).GetField("time", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f.GetValue(null), 0f);
			}
		}
		Engine.Start("start");
		for (int i = 0; i < 60 * 30 && Application.loadedLevelName != "game"; i++)
		{
			Engine.Frame();
		}
		Assert.True(Application.loadedLevelName == "game", Engine.Show());
		Engine.Wait(4);
	}

	public static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	/// <summary>
	/// Holds the touch for the given seconds, then releases it.
	/// </summary>
	public static void Fly(float holdSeconds)
	{
		Engine.Hold();
		Engine.Wait(holdSeconds);
		Engine.Release();
	}

	public static T Panel<T>(string name)
	{
		return ElvevoPanel.GetPanel<T>(name);
	}

	/// <summary>
	/// Runs the action with a second language ("zz") shipped beside English; English is loaded again after.
	/// </summary>
	public static void InTwoLanguages(Action action)
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Lang", "zz.txt");
		File.WriteAllText(file, "dailyNotifTitle=Un nouveau parcours\nnewPlayerNotification={friend} joue\nexceededNotification={friend} passe\n");
		try
		{
			action();
		}
		finally
		{
			File.Delete(file);
			LanguageManager.Instance.ChangeLanguage("en");
		}
	}
}
