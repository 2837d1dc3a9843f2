// Stand-in for the Facebook SDK (sign-in): the delegates, results, access token and small helpers its callers use; no real Facebook behind them.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public static class AppEventName
	{
		public const string AchievementUnlocked = "fb_mobile_achievement_unlocked";
	}

	public interface IResult
	{
		/// <summary>Null unless the request failed.</summary>
		string Error { get; }
		/// <summary>The reply as JSON text; null on an error.</summary>
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface IGraphResult : IResult { Texture2D Texture { get; } }
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
	public interface IAppLinkResult : IResult { string Url { get; } }

	/// <summary>The one result type behind every interface above.</summary>
	internal sealed class Result : IGraphResult, ILoginResult, IAccessTokenRefreshResult, IAppLinkResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public Texture2D Texture { get; set; }
		public AccessToken AccessToken { get; set; }
		public string Url { get; set; }
	}

	/// <summary>The signed-in player's token; CurrentAccessToken is null while logged out.</summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class Utilities
	{
		/// <summary>Joins with "," (no spaces); null gives "".</summary>
		public static string ToCommaSeparateList(this IEnumerable<string> list)
		{
			return list == null ? string.Empty : string.Join(",", list);
		}
	}

	public static class Constants
	{
		/// <summary>False: the headless build is not a phone, so the mobile-only paths stay off.</summary>
		public static bool IsMobile { get { return false; } }
	}
}
