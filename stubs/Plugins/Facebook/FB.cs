// Stand-in for the Facebook Unity SDK (FB, AccessToken, results): a local sign-in whose Graph calls answer from profile.json beside this file;
// the sign-in and the deleted app requests are kept in PlayerPrefs, as the SDK keeps its session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, DELETE }
	public interface IResult { string Error { get; } string RawResult { get; } }
	public interface IGraphResult : IResult {}
	public interface ILoginResult : IResult {}
	public interface IShareResult : IResult {}
	public interface IAppRequestResult : IResult {}
	public interface IPayResult : IResult {}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		internal AccessToken(string token, string userId) { TokenString = token; UserId = userId; }
	}

	public static class FB
	{
		class Result : IGraphResult, ILoginResult, IShareResult, IAppRequestResult, IPayResult
		{
			public string Error { get; set; }
			public string RawResult { get; set; }
		}
		static JsonNode data;
		static int lastId;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		public static string AppId { get { return (string)Data["appId"]; } }

		static JsonNode Data { get { if (data == null) data = JsonNode.Parse(File.ReadAllText(Path.Combine(EngineHost.Root, "stubs", "Plugins", "Facebook", "profile.json"))); return data; } }
		static string Me { get { return (string)Data["me"]["id"]; } }

		/// <summary>
		/// Callbacks run at once, before the call returns, whereas the SDK calls back later, when
		/// its dialog or Graph request finishes.
		/// </summary>
		static void Answer<T>(FacebookDelegate<T> callback, string error, JsonNode raw) where T : IResult
		{
			if (error != null) Debug.Log("FB: " + error);
			if (callback != null) callback((T)(IResult)new Result { Error = error, RawResult = raw == null ? null : raw.ToJsonString() });
		}

		static JsonNode Person(string id)
		{
			if (id == "me" || id == Me) return Data["me"];
			return Data["friends"].AsArray().FirstOrDefault(f => (string)f["id"] == id);
		}

		static JsonObject Picture(JsonNode p)
		{
			return new JsonObject { ["data"] = new JsonObject { ["url"] = URLs.getFullFaceURL((string)p["picture"]) } };
		}

		static JsonArray Friends()
		{
			return new JsonArray(Data["friends"].AsArray().Select(f => (JsonNode)new JsonObject { ["id"] = (string)f["id"], ["name"] = (string)f["name"], ["picture"] = Picture(f) }).ToArray());
		}

		static List<string> Deleted { get { return PlayerPrefs.GetString("fb_deleted_requests").Split(',').ToList(); } }

		// The app requests sent to the player that are not deleted yet, as the Graph API lists them.
		static JsonArray Requests()
		{
			return new JsonArray(Data["requests"].AsArray().Where(r => !Deleted.Contains((string)r["id"])).Select(r => (JsonNode)new JsonObject {
				["id"] = (string)r["id"], ["application"] = new JsonObject { ["id"] = AppId }, ["from"] = new JsonObject { ["id"] = (string)r["from"], ["name"] = (string)Person((string)r["from"])["name"] },
				["created_time"] = (string)r["created_time"], ["message"] = (string)r["message"], ["data"] = (string)r["data"] }).ToArray());
		}

		/// <summary>
		/// IsInitialized turns true and onInitComplete runs at once, whereas the SDK sets them
		/// after an asynchronous load.
		/// </summary>
		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			AccessToken.CurrentAccessToken = PlayerPrefs.HasKey("fb_token") ? new AccessToken(PlayerPrefs.GetString("fb_token"), Me) : null;
			Debug.Log("FB.Init app " + AppId);
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("FB.ActivateApp");
		}

		/// <summary>
		/// No dialog appears and the permissions are only logged: each call signs in profile.json's
		/// me with a fresh random token, whereas the SDK lets the user cancel or decline.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), Me);
			PlayerPrefs.SetString("fb_token", AccessToken.CurrentAccessToken.TokenString);
			Debug.Log("FB.Login " + Me + " with " + string.Join(",", permissions));
			Answer(callback, null, new JsonObject { ["user_id"] = Me, ["access_token"] = AccessToken.CurrentAccessToken.TokenString });
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.DeleteKey("fb_token");
		}

		/// <summary>
		/// Nothing goes over the network: a DELETE of a listed request and the GET paths below
		/// answer from profile.json, and any other query fails with a no such object error.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Debug.Log("FB.API " + method + " " + query);
			if (!IsLoggedIn) { Answer(callback, "not logged in", null); return; }
			int i = query.IndexOf("://");
			if (i >= 0) query = query.Substring(query.IndexOf('/', i + 3));
			string path = query.Split('?')[0].Trim('/');
			JsonNode raw = null, p;
			if (method == HttpMethod.DELETE)
			{
				if (Requests().Any(r => (string)r["id"] == path)) { PlayerPrefs.SetString("fb_deleted_requests", string.Join(",", Deleted.Append(path))); raw = new JsonObject { ["success"] = true }; }
			}
			else if (path == "me" && query.Contains("invitable_friends")) raw = new JsonObject { ["invitable_friends"] = new JsonObject { ["data"] = Friends() } };
			else if (path == "me/friends") raw = new JsonObject { ["data"] = Friends() };
			else if (path == "me/apprequests") raw = new JsonObject { ["data"] = Requests() };
			else if (path.EndsWith("/picture")) { if ((p = Person(path.Substring(0, path.Length - 8))) != null) raw = Picture(p); }
			else if ((p = Person(path)) != null) raw = new JsonObject { ["id"] = (string)p["id"], ["name"] = (string)p["name"] };
			Answer(callback, raw == null ? "no such object " + path : null, raw);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> ids = to != null ? to.ToList() : Data["friends"].AsArray().Select(f => (string)f["id"]).Take(maxRecipients ?? 50).ToList();
			Debug.Log("FB.AppRequest \"" + message + "\" data " + data + " to " + string.Join(",", ids));
			Answer(callback, null, new JsonObject { ["request"] = (++lastId).ToString(), ["to"] = new JsonArray(ids.Select(s => (JsonNode)s).ToArray()) });
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			string target = string.IsNullOrEmpty(toId) ? Me : toId;
			Debug.Log("FB.FeedShare " + link + " \"" + linkName + "\" to " + target);
			Answer(callback, null, new JsonObject { ["id"] = target + "_" + (++lastId) });
		}

		public static class Canvas
		{
			public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
			{
				// Always fails here, whereas the SDK opens its payment dialog.
				Answer(callback, "payments unavailable: " + product + " not paid", null);
			}
		}
	}
}
