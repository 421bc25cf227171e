/*
 * Obj and Get make every lookup tolerant: Obj gives null for a value that isn't an object, and Get
 * gives null for a missing key, so chained Gets yield null instead of throwing when any level is
 * absent.
 */
using System.Collections.Generic;
using MiniJSON;

// Reading of the Facebook Graph API's JSON answers for the social kit.
public static class FBUtil
{
	static Dictionary<string, object> Obj(object o) { return o as Dictionary<string, object>; }

	static object Get(object o, string key)
	{
		Dictionary<string, object> d = Obj(o);
		return d != null && d.ContainsKey(key) ? d[key] : null;
	}

	/// <summary>
	/// Only the top level is flattened: a nested object becomes its ToString text, and an answer
	/// that isn't an object gives an empty dictionary.
	/// </summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string raw)
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		Dictionary<string, object> d = Obj(Json.Deserialize(raw));
		if (d != null)
			foreach (KeyValuePair<string, object> kv in d)
				ret[kv.Key] = kv.Value == null ? null : kv.Value.ToString();
		return ret;
	}

	/// <summary>
	/// It builds a relative Graph path; redirect=false asks for JSON instead of the image, and
	/// DeserializePictureURLString reads that JSON at data.url.
	/// </summary>
	public static string GetPictureURL(string userId)
	{
		return "/" + userId + "/picture?type=square&redirect=false";
	}

	public static string DeserializePictureURLString(string raw)
	{
		return Get(Get(Json.Deserialize(raw), "data"), "url") as string;
	}

	public static string DeserializeJSONFeedId(string raw)
	{
		object o = Json.Deserialize(raw);
		// id is preferred and post_id is the fallback; a value that isn't a string gives null.
		return (Get(o, "id") ?? Get(o, "post_id")) as string;
	}

	public static List<DALROVANSocialKitPlayerProfile> DeserializeJSONFriends(string raw)
	{
		List<DALROVANSocialKitPlayerProfile> ret = new List<DALROVANSocialKitPlayerProfile>();
		List<object> list = Get(Get(Json.Deserialize(raw), "invitable_friends"), "data") as List<object>;
		if (list != null)
			foreach (object f in list)
			{
				DALROVANSocialKitPlayerProfile p = new DALROVANSocialKitPlayerProfile();
				p.userId = Get(f, "id") as string;
				p.userName = Get(f, "name") as string;
				p.picUrl = Get(Get(Get(f, "picture"), "data"), "url") as string;
				ret.Add(p);
			}
		return ret;
	}

	public static List<string> DeserializeRequestToID(string raw)
	{
		List<string> ret = new List<string>();
		object to = Get(Json.Deserialize(raw), "to");
		// to may be a JSON array or one comma-joined string: "1,2" yields "1" and "2" either way.
		if (to is List<object>)
			foreach (object id in (List<object>)to) ret.Add(id.ToString());
		else if (to != null)
			ret.AddRange(to.ToString().Split(','));
		return ret;
	}
}
