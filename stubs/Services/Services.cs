// Stand-ins for the engine's outside services: Analytics logs each event; Advertisements shows nothing
// and reports a result (the setting GAME_AD_RESULT: Finished, Skipped or Failed; Finished when unset);
// Experimental.Networking sends real HTTP, with the game server's address (https://gameserver.example/)
// pointed by the setting GAME_SERVER_URL at this machine (http://127.0.0.1:5080/ when unset).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string zName, IDictionary<string, object> zData)
		{
			List<string> l = new List<string>();
			if (zData != null) foreach (KeyValuePair<string, object> p in zData) l.Add(p.Key + "=" + p.Value);
			Debug.Log("Analytics: " + zName + " {" + string.Join(", ", l) + "}");
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
	public class ShowOptions { public Action<ShowResult> resultCallback; }
	public static class Advertisement
	{
		public static ShowResult Result = (ShowResult)Enum.Parse(typeof(ShowResult), Environment.GetEnvironmentVariable("GAME_AD_RESULT") ?? "Finished");
		public static void Initialize(string zGameId) { Debug.Log("Ads: initialize " + zGameId); }
		public static bool IsReady(string zPlacement) { return true; }
		/// <summary>Shows nothing; the result arrives on the next frame, as after a closed ad.</summary>
		public static void Show(string zPlacement, ShowOptions zOptions)
		{
			ShowResult lResult = Result;
			Debug.Log("Ads: show " + zPlacement + " -> " + lResult);
			Host.After(0f, () => { if (zOptions != null && zOptions.resultCallback != null) zOptions.resultCallback(lResult); });
		}
	}
}

namespace UnityEngine.Experimental.Networking
{
	public class UploadHandler { internal byte[] mData; public string contentType; }
	public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] zData) { mData = zData; } }
	public class DownloadHandler { internal byte[] mData = new byte[0]; public string text { get { return Encoding.UTF8.GetString(mData); } } }
	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequest : IDisposable
	{
		public const string GameServer = "https://gameserver.example/";
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string url, method = "GET", error;
		public UploadHandler uploadHandler;
		public DownloadHandler downloadHandler;
		public bool disposeUploadHandlerOnDispose, disposeDownloadHandlerOnDispose, isError;
		public long responseCode;

		public UnityWebRequest(string zUrl) { url = zUrl; }

		/// <summary>The address the request goes to: the game server's, pointed at the setting.</summary>
		public static string Route(string zUrl)
		{
			string lServer = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5080/";
			if (!lServer.EndsWith("/")) lServer += "/";
			return zUrl.StartsWith(GameServer) ? lServer + zUrl.Substring(GameServer.Length) : zUrl;
		}

		public AsyncOperation Send()
		{
			AsyncOperation lOp = new AsyncOperation();
			HttpRequestMessage lRequest = new HttpRequestMessage(new HttpMethod(method), Route(url));
			if (uploadHandler != null)
			{
				lRequest.Content = new ByteArrayContent(uploadHandler.mData);
				if (uploadHandler.contentType != null) lRequest.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
			}
			// The reply is read here, so the frame after Send sees it done, whatever the speed of the frames.
			try
			{
				HttpResponseMessage lReply = sClient.Send(lRequest);
				responseCode = (long)lReply.StatusCode;
				if (downloadHandler != null) downloadHandler.mData = lReply.Content.ReadAsByteArrayAsync().Result;
			}
			catch (Exception e) { isError = true; error = e.Message; }
			lOp.mbDone = true;
			return lOp;
		}

		public void Dispose() { }
	}
}
