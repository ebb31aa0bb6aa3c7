// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service that is not rebuilt:
// Init and log-in succeed at once with a local user id, and ShareLink calls back with a post id.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool InIsUnityShown);
	public delegate void FacebookDelegate<T>(T InResult) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult {}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	class Result : ILoginResult, IShareResult
	{
		/// <summary>
		/// Always null and never cancelled here, so every login and share succeeds; the Facebook
		/// SDK sets these from the dialog's outcome.
		/// </summary>
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; set; }
		public string PostId { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }
		public string UserId { get; private set; }

		internal static void LogIn() { CurrentAccessToken = new AccessToken { UserId = "fb-" + SystemInfo.deviceUniqueIdentifier }; }
	}

	public static class FB
	{
		static int s_Posts;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate InOnInitComplete = null, HideUnityDelegate InOnHideUnity = null)
		{
			IsInitialized = true;
			if (InOnInitComplete != null)
				InOnInitComplete();
		}

		/// <summary>
		/// Does nothing here; the Facebook SDK logs an app activation.
		/// </summary>
		public static void ActivateApp() {}

		public static void LogInWithReadPermissions(IEnumerable<string> InPermissions = null, FacebookDelegate<ILoginResult> InCallback = null)
		{
			AccessToken.LogIn();
			if (InCallback != null)
				InCallback(new Result { RawResult = AccessToken.CurrentAccessToken.UserId });
		}

		public static void ShareLink(Uri InContentURL = null, string InContentTitle = "", string InContentDescription = "", Uri InPhotoURL = null, FacebookDelegate<IShareResult> InCallback = null)
		{
			Debug.Log("Facebook share: " + InContentTitle + " " + InContentURL);
			if (InCallback != null)
				InCallback(new Result { PostId = "post-" + ++s_Posts });
		}
	}
}
