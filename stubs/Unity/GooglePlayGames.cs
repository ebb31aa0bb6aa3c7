// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms) and the Google Play Games plug-in,
// a sign-in service that is not rebuilt: Authenticate succeeds with a local id, reported scores and
// achievements are kept, and the leaderboard and achievement screens print them.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> InCallback);
		bool authenticated { get; }
		string id { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long InScore, string InBoard, Action<bool> InCallback);
		void ReportProgress(string InAchievement, double InProgress, Action<bool> InCallback);
		void ShowLeaderboardUI();
		void ShowAchievementsUI();
	}
}

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>
		/// Null until PlayGamesPlatform.Activate sets it, so localUser and the report calls throw
		/// before then; Unity's Social.Active falls back to a default platform.
		/// </summary>
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long InScore, string InBoard, Action<bool> InCallback) { Active.ReportScore(InScore, InBoard, InCallback); }
		public static void ReportProgress(string InAchievement, double InProgress, Action<bool> InCallback) { Active.ReportProgress(InAchievement, InProgress, InCallback); }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public List<string> Scopes { get; private set; }

		public class Builder
		{
			readonly List<string> mScopes = new List<string>();
			public Builder AddOauthScope(string InScope) { mScopes.Add(InScope); return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { Scopes = mScopes }; }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		readonly Dictionary<string, long> mScores = new Dictionary<string, long>();
		readonly Dictionary<string, double> mAchievements = new Dictionary<string, double>();

		public static PlayGamesPlatform Instance { get; private set; }

		/// <summary>
		/// The configuration, scopes included, is ignored here.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration InConfiguration) { Instance = new PlayGamesPlatform(); }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }
		public string id { get; private set; } = string.Empty;

		public void Authenticate(Action<bool> InCallback)
		{
			// Always succeeds at once here, with no sign-in screen.
			authenticated = true;
			id = "g-" + SystemInfo.deviceUniqueIdentifier;
			InCallback(true);
		}

		public void ReportScore(long InScore, string InBoard, Action<bool> InCallback)
		{
			if (authenticated)
				mScores[InBoard] = InScore;
			InCallback(authenticated);
		}

		public void ReportProgress(string InAchievement, double InProgress, Action<bool> InCallback)
		{
			if (authenticated)
				mAchievements[InAchievement] = InProgress;
			InCallback(authenticated);
		}

		/// <summary>
		/// Logs the stored scores instead of opening the Google Play Games leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI()
		{
			foreach (KeyValuePair<string, long> score in mScores)
				Debug.Log("Leaderboard " + score.Key + ": " + id + " " + score.Value);
		}

		public void ShowAchievementsUI()
		{
			foreach (KeyValuePair<string, double> achievement in mAchievements)
				Debug.Log("Achievement " + achievement.Key + ": " + achievement.Value + "%");
		}
	}
}
