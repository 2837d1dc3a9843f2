// Stand-in for the Facebook SDK (sign-in): FB signs in a local player set by FB_USER_ID / FB_USER_NAME / FB_FRIENDS and answers the Graph queries the game makes from them; replies arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		/// <summary>
		/// In this stub the value is always "0", whereas the SDK returns the app id the project is
		/// configured with.
		/// </summary>
		public static string AppId { get { return "0"; } }

		static string Setting(string zName) { return Environment.GetEnvironmentVariable(zName) ?? string.Empty; }
		static string Json(object zValue) { return JsonSerializer.Serialize(zValue, sJson); }

		/// <summary>Hands a reply to the caller on the next frame, as the SDK's replies come back later.</summary>
		static void Reply<T>(FacebookDelegate<T> zCallback, T zResult) where T : IResult
		{
			if (zCallback != null) Host.After(0f, () => zCallback(zResult));
		}
		static Result Fail(string zError) { return new Result { Error = zError }; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) Host.After(0f, () => onInitComplete());
		}

		/// <summary>
		/// In this stub the call only logs, whereas the SDK reports app activation to Facebook.
		/// </summary>
		public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }

		/// <summary>Signs in the FB_USER_ID player with the permissions asked for; with no id set the login is cancelled.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string lId = Setting("FB_USER_ID").Trim();
			if (lId.Length == 0)
			{
				Reply(callback, (ILoginResult)new Result { Cancelled = true, RawResult = Json(new Dictionary<string, object> { { "cancelled", true } }) });
				return;
			}
			string[] lPermissions = permissions == null ? new string[0] : permissions.ToArray();
			AccessToken lToken = new AccessToken { UserId = lId, TokenString = "local-token-" + lId, Permissions = lPermissions };
			AccessToken.CurrentAccessToken = lToken;
			Reply(callback, (ILoginResult)new Result
			{
				AccessToken = lToken,
				RawResult = Json(new Dictionary<string, object> { { "user_id", lId }, { "access_token", lToken.TokenString }, { "granted_permissions", lPermissions.ToCommaSeparateList() } })
			});
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		/// <summary>Answers "/me?fields=name", "/me/friends?fields=installed,name" and "&lt;id&gt;/picture" from the settings; anything else is an error.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Reply(callback, (IGraphResult)Graph(query ?? string.Empty, method));
		}

		static Result Graph(string zQuery, HttpMethod zMethod)
		{
			if (!IsLoggedIn) return Fail("Not logged in: " + zQuery);
			if (zMethod != HttpMethod.GET) return Fail("Unsupported method " + zMethod + ": " + zQuery);
			string lPath = zQuery.Split('?')[0].Trim('/');
			// In this stub any picture query gets a blank 50 by 50 texture, whereas the SDK
			// downloads the profile image.
			if (zQuery.Contains("/picture") || lPath.EndsWith("picture"))
				return new Result { Texture = new Texture2D(50, 50), RawResult = "{}" };
			if (lPath == "me")
			{
				string lName = Setting("FB_USER_NAME");
				return new Result { RawResult = Json(new Dictionary<string, object> { { "id", AccessToken.CurrentAccessToken.UserId }, { "name", lName.Length == 0 ? "Player" : lName } }) };
			}
			if (lPath == "me/friends")
			{
				List<object> lData = new List<object>();
				// In this stub every friend is listed as installed, whereas the SDK reports each
				// friend's actual state.
				foreach (string lEntry in Setting("FB_FRIENDS").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
				{
					int lColon = lEntry.IndexOf(':');
					string lId = (lColon < 0 ? lEntry : lEntry.Substring(0, lColon)).Trim();
					string lName = lColon < 0 ? string.Empty : lEntry.Substring(lColon + 1).Trim();
					lData.Add(new Dictionary<string, object> { { "id", lId }, { "name", lName }, { "installed", true } });
				}
				return new Result { RawResult = Json(new Dictionary<string, object> { { "data", lData } }) };
			}
			return Fail("Unsupported Graph query in the stand-in: " + zQuery);
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.LogAppEvent " + logEvent + (valueToSum.HasValue ? " valueToSum=" + valueToSum.Value : "") + (parameters != null ? " " + Json(parameters) : ""));
		}

		/// <summary>The game was not opened from a link here, so the reply has no url.</summary>
		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Reply(callback, (IAppLinkResult)new Result { Url = string.Empty, RawResult = "{}" });
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
			{
				AccessToken lToken = AccessToken.CurrentAccessToken;
				Reply(callback, (IAccessTokenRefreshResult)(lToken == null ? Fail("Not logged in") : new Result
				{
					AccessToken = lToken,
					RawResult = Json(new Dictionary<string, object> { { "user_id", lToken.UserId }, { "access_token", lToken.TokenString } })
				}));
			}

			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null) { GetAppLink(callback); }
		}
	}
}
