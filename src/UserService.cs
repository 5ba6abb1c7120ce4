/*
 * Runs a single persistent component that exchanges account, saved-preference, online race setup,
 * leaderboard and ghost-track data with a game server over HTTP. Each request method builds form
 * fields or a query string around the static Token and starts RestRequeser.WaitForRequest on this
 * component. The matching callback first reads the body as ErrorData. On errorCode 0 it parses the
 * payload and fires a static event; otherwise it raises OnError with localized "AU.Err.<code>" or
 * "AU.Err.Server" text. Login or Register sets Token, and a successful online setup load sets
 * track, which SendTrack and GetGhost then send.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using SimpleJSON;

public class UserService : MonoBehaviour {
	/// <summary>
	/// These are serialized endpoint URLs. Each request method posts its form to one of them or
	/// appends its query string to it.
	/// </summary>
	public string UrlRegister;
	public string UrlLogin;
	public string UrlChange;
	public string UrlGet;
	public string UrlRestore;
	public string UrlSendTrack;
	public string UrlGetTrack;
	public string UrlGetTopList;
	public string UrlGetSettings;

	private static UserService instance;

	/// <summary>
	/// This is the server's track id. It starts as "1" and is replaced by the "id" from a
	/// successful online setup reply.
	/// </summary>
	internal static string track = "1";

	/// <summary>
	/// This is the session token from Register or Login. While it is empty, GetUserData, GetTopList
	/// and GetGhost return without a request or a callback.
	/// </summary>
	internal static string Token;

	[Serializable]
	class GetData
	{
		public int errorCode;
		public UserData data;
	}

	[Serializable]
	public class UserData
	{
		public int id;
		public string email;
		public string password;
		public string name;
		public string created;
		public int rate1;
		public int rate2;
		public int rate3;
		public int rate4;
		public int rate5;
		public string data;
		public string token;
	}

	/// <summary>
	/// Every reply body is first parsed into this type. JsonUtility leaves missing fields at their
	/// defaults, so a body without errorCode reads as success (0).
	/// </summary>
	[Serializable]
	class ErrorData
	{
		public int errorCode;
		public string errorText;
		public string errorInfo;
	}

	/// <summary>
	/// The list is wrapped in an object because JsonUtility cannot write or read a bare top-level
	/// array.
	/// </summary>
	[Serializable]
	class SaveData
	{
		public PrefVal[] Data;
	}

	[Serializable]
	public class TopListItem
	{
		public int UserId;
		public int score;
		public int position;
		public string name;
		public bool I_am;
		public TagData Tag;
		public string Bonus;
	}

	[Serializable]
	public class TagData
	{
		public int Platform;
	}

	[Serializable]
	class GhostData
	{
		public int user_id;
		public int track;
		public string data;
	}

	/// <summary>
	/// Type is "I", "F" or "S" for int, float or string, and Val holds the value as text.
	/// </summary>
	[Serializable]
	private struct PrefVal
	{
		public string Key;
		public string Type;
		public string Val;
	}

	/// <summary>
	/// The events are static, so handlers persist across scene loads. Every callback checks for
	/// null before invoking them.
	/// </summary>
	internal static System.Action<string> OnError;
	internal static System.Action<UserData> OnRegister;
	internal static System.Action<UserData> OnLogin;
	internal static System.Action<UserData> OnChange;
	internal static System.Action OnGetUserData;
	internal static System.Action OnEMailRestore;
	internal static System.Action<TopListItem[]> OnGetTopList;
	internal static System.Action<string> OnGetGhost;
	internal static System.Action OnSendTrack;
	internal static System.Action OnGetOnlineSetup;

	/// <summary>
	/// LoadOnLineSetup fills this from a local race, and a successful reply completes it. It is set
	/// to null on a server error, a failed request or any request timeout.
	/// </summary>
	internal RaceSetup OnlineSetup;

	public static UserService Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}

	// Use this for initialization
	void Start () {
		// The instance is assigned in Start, so Instance stays null until the first copy starts.
		// Later copies destroy themselves here and never subscribe onError.
		if(instance)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		OnError += onError;
	}

	void OnDestroy()
	{
		// Only the registered copy clears the static reference, so destroying a duplicate leaves
		// the live instance in place. Removing onError from a duplicate that never added it does
		// nothing.
		if(Instance == this)
			Instance = null;
		OnError -= onError;
	}

	private void onError(string txt)
	{
		Debug.Log(txt);
	}

	internal void Register(string email, string pass, string name)
	{
		var post = new Dictionary<string, string>();
		post.Add("name", name);
		post.Add("email", email);
		post.Add("password", pass);

		WWW request = RestRequeser.Post(UrlRegister, post);
		StartCoroutine(RestRequeser.WaitForRequest(request, onRegister));
	}

	public void onRegister(WWW www)
	{
		if(String.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				Debug.LogFormat("Register data = {0}", "***");
				GetData data = JsonUtility.FromJson<GetData>(www.text);
				UserData Data = data.data;
				// Unlike onLogin, this keeps the token in memory only and does not write it to
				// PlayerPrefs.
				Token = Data.token;
				Debug.LogFormat("Register token = {0}", string.IsNullOrEmpty(Token) ? string.Empty : "***");
				
				if(OnRegister != null) OnRegister(Data);
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	internal void Restore(string email)
	{
		var post = new Dictionary<string, string>();
		post.Add("email", email);

		WWW request = RestRequeser.Post(UrlRestore, post);
		StartCoroutine(RestRequeser.WaitForRequest(request, OnRestore));
	}

	void OnRestore(WWW www)
	{
		if(String.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				if(OnEMailRestore != null) OnEMailRestore();
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	internal void LoadOnLineSetup(int challenge_ID)
	{
		Debug.LogFormat("LoadOnLineSetup: token={0}, track={1}", "***", track);
		// The local race at challenge_ID is the base. SceneName stays empty until a successful
		// reply supplies the server's scene.
		OnlineSetup = GameEnvironment.GetRaceByIdx(challenge_ID);
		OnlineSetup.SceneName = string.Empty;

		DateTime dateTime = DateTime.Today;
		// This step moves back to the Monday of the current week. For example, Wednesday (3) gives
		// -2 and Monday gives 0. Sunday (0) would give +1, so it is forced to -6.
		int dayOfWeek = -(int)dateTime.DayOfWeek + 1;
		if (dateTime.DayOfWeek == DayOfWeek.Sunday)
			dayOfWeek = -6;
		dateTime = dateTime.AddDays(dayOfWeek);

		// The date is formatted as year-month-day without zero padding.
		string date_today = String.Format("{0}-{1}-{2}", dateTime.Year, dateTime.Month, dateTime.Day);

		
		WWW request = RestRequeser.Get(UrlGetSettings+"?token="+Token+GameEnvironment.ServerVersion()+"&track="+track);
		StartCoroutine(RestRequeser.WaitForRequest(request, OnOnlineSetupLoad));
	}

	void OnOnlineSetupLoad(WWW www)
	{
		if(String.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				// SimpleJSON is used because data.data holds a second JSON document as a string,
				// and JsonUtility then parses that string into a RaceSetup.
				var N = JSON.Parse(www.text);
				var data2 = (string) N ["data"]["data"];
				RaceSetup setup = JsonUtility.FromJson<RaceSetup>(data2);
				// Only the scene, filters and complicacy are copied; every other field of the
				// local race stays as it was.
				OnlineSetup.SceneName = setup.SceneName;
				OnlineSetup.AspirationFilter = setup.AspirationFilter;
				OnlineSetup.CarEraFilter = setup.CarEraFilter;
				OnlineSetup.CarIdFilters = setup.CarIdFilters;
				OnlineSetup.CarTypeFilter = setup.CarTypeFilter;
				OnlineSetup.Complicacy = setup.Complicacy;
				OnlineSetup.OriginFilter = setup.OriginFilter;
				OnlineSetup.OnlineBonus = N ["data"]["bonus"];
				// This overwrites the shared track id, so SendTrack and GetGhost use the server's
				// track from now on.
				track = N ["data"]["id"];
				
				if(OnGetOnlineSetup != null) OnGetOnlineSetup();
			}
			else
			{
				OnlineSetup = null;
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
			}
		}
		else
		{
			OnlineSetup = null;
			if(OnError != null) 
				OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
		}
	}

	internal void Login(string email, string pass)
	{
		var post = new Dictionary<string, string>();
		post.Add("email", email);
		post.Add("password", pass);

		WWW request = RestRequeser.Post(UrlLogin, post);
		StartCoroutine(RestRequeser.WaitForRequest(request, onLogin));
	}

	private void onLogin (WWW www)
	{
		if(string.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				GetData data = JsonUtility.FromJson<GetData>(www.text);
				UserData Data = data.data;
				Token = Data.token;
				// The name and token are persisted under the "CurentName" and "Token" keys exactly
				// as written.
				PlayerPrefs.SetString("CurentName", Data.name);

				PlayerPrefs.SetString("Token", Token);

				if(OnLogin != null) OnLogin(Data);
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	internal void GetUserData()
	{
		if(string.IsNullOrEmpty(Token))
			return;

		WWW request = RestRequeser.Get(UrlGet + "?token=" + Token + GameEnvironment.ServerVersion());
		StartCoroutine(RestRequeser.WaitForRequest(request, onGetUserData));
	}

	private void onGetUserData (WWW www)
	{
		if(string.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				GetData data = JsonUtility.FromJson<GetData>(www.text);
				UserData Data = data.data;
				if(!string.IsNullOrEmpty(Data.data))
				{
					// These lines restore the preferences the server saved. A malformed int or
					// float makes Parse throw, which stops the loop partway and skips
					// OnGetUserData.
					SaveData save = JsonUtility.FromJson<SaveData>(Data.data);
					if(save.Data != null)
						foreach(PrefVal val in save.Data)
						{
							// Keys containing "_setPOS" or "ShowCount" are never restored from the
							// server; any local copy is deleted instead.
							if(val.Key.Contains("_setPOS") || val.Key.Contains("ShowCount"))
							{
								if(PlayerPrefs.HasKey(val.Key))
									PlayerPrefs.DeleteKey(val.Key);
							}
							else
							{
								switch(val.Type)
								{
									case "I": MyPlayerPrefs.SetInt(val.Key, Int32.Parse(val.Val)); break;
									// GetStatus writes floats in the current culture, so "1,5"
									// becomes "1.5" and parses as 1.5. Entries with an unknown
									// Type letter are ignored.
									case "F": MyPlayerPrefs.SetFloat(val.Key, float.Parse(val.Val.Replace(',', '.'), CultureInfo.InvariantCulture)); break;
									case "S": MyPlayerPrefs.SetString(val.Key, val.Val); break;
								}
							}
						}
				}

				if(OnGetUserData != null) OnGetUserData();
			}
			else
			{
				// Start subscribes onError, so while an instance lives this check passes. Then a
				// rejected token or a failed request resets the session to "Anonymous" with an
				// empty token.
				if(OnError != null)
				{
					OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
					Token = string.Empty;
					PlayerPrefs.SetString("CurentName", "Anonymous");
					PlayerPrefs.SetString("Token", string.Empty);
				}
			}
		}
		else
		{
			if(OnError != null)
			{
				OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
				Token = string.Empty;
				PlayerPrefs.SetString("CurentName", "Anonymous");
				PlayerPrefs.SetString("Token", string.Empty);
			}
		}
	}

	internal void Change(string name)
	{
		var post = new Dictionary<string, string>();
		// The token is sent with the ServerVersion text appended, as in the GET queries.
		post.Add("token", Token+GameEnvironment.ServerVersion());
		post.Add("name", name);

		// A full snapshot of the local preferences is uploaded along with the name change.
		string data = GetStatus();
		post.Add("data", data);

		WWW request = RestRequeser.Post(UrlChange, post);
		StartCoroutine(RestRequeser.WaitForRequest(request, onChange));
	}

	private void onChange (WWW www)
	{
		if(string.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				GetData data = JsonUtility.FromJson<GetData>(www.text);
				UserData Data = data.data;

				if(OnChange != null) OnChange(Data);
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	/// <summary>
	/// Builds the SaveData JSON from every listed MyPlayerPrefs key that currently exists. A key
	/// with an unknown type is still included, with an empty Val.
	/// </summary>
	string GetStatus()
	{
		MyPlayerPrefs.PrefKey[] keys = MyPlayerPrefs.GetKeyList ();
		List<PrefVal> vals = new List<PrefVal>();
		for (int i = 0; i < keys.Length; i++) {
			MyPlayerPrefs.PrefKey key = keys [i];
			if(MyPlayerPrefs.HasKey(key.Key))
			{

				string val = String.Empty;
				switch (key.Type) {
				case "I":	val = MyPlayerPrefs.GetInt (key.Key).ToString (); break;
				// Uses the current culture, so the decimal separator can be a comma; onGetUserData
				// accepts both forms.
				case "F":	val = MyPlayerPrefs.GetFloat (key.Key).ToString ();	break;
				case "S":	val = MyPlayerPrefs.GetString (key.Key);	break;
				}

				PrefVal val2 =  new PrefVal();
				val2.Key = key.Key;
				val2.Type = key.Type;
				val2.Val = val;
				vals.Add(val2);
			}
		}

		SaveData save = new SaveData();
		save.Data = new PrefVal[vals.Count];
		vals.CopyTo(save.Data);

		return JsonUtility.ToJson(save);
	}

	/// <summary>
	/// Posts score, ghost data, platform tag and score multiplier for the current track.
	/// CarManager.Instance must be set before this runs.
	/// </summary>
	public void SendTrack(int Rate, string Base64)
	{
		Debug.LogFormat("Send Ghost: token={0}, track={1}", "***", track);

		var post = new Dictionary<string, string>();
		post.Add("token", Token+GameEnvironment.ServerVersion());
		post.Add("track_id", track);
		post.Add("score", Rate.ToString());
		post.Add("data", Base64);
		post.Add("tag", GetTag());
		post.Add("multiplier", CarManager.Instance.Score_Multiplier.ToString());

		WWW request = RestRequeser.Post(UrlSendTrack, post);
		StartCoroutine(RestRequeser.WaitForRequest(request, onSendTrack));
	}

	string GetTag ()
	{
		// For example, platform 2 serializes to {"Platform":2}.
		TagData t = new TagData();
		t.Platform = GameEnvironment.GetPlatform();
		return JsonUtility.ToJson(t);
	}

	private void onSendTrack (WWW www)
	{
		if(string.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				
				if(OnSendTrack != null) OnSendTrack();
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	public void GetTopList()
	{
		if(string.IsNullOrEmpty(Token))
			return;
		WWW request = RestRequeser.Get(UrlGetTopList + "?token=" + Token + GameEnvironment.ServerVersion());
		StartCoroutine(RestRequeser.WaitForRequest(request, onGetTopList));
	}

	private void onGetTopList (WWW www)
	{
		if(string.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				var N = JSON.Parse(www.text);
				var data = N["data"];

				// Each element of the "data" array becomes one item. The number fields use
				// SimpleJSON's implicit conversions from JSONNode.
				TopListItem[] tops = new TopListItem[data.Count];
				for (int i = 0; i < data.Count; i++) {
					JSONNode child = data[i];
					tops[i] = new TopListItem();
					tops[i].UserId = child["user_id"];
					tops[i].position = child["position"];
					tops[i].score = child["score"];
					tops[i].name = child["name"];
					tops[i].I_am = child["i_am"].AsBool;
					// The tag is itself a JSON string inside the reply, so it is parsed a second
					// time.
					tops[i].Tag = JsonUtility.FromJson<TagData>(child["tag"]);
					tops[i].Bonus = child["bonus"];
				}

				if(OnGetTopList != null) OnGetTopList(tops);
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	public void GetGhost(int User)
	{
		if(string.IsNullOrEmpty(Token))
			return;

		Debug.LogFormat("Get Ghost: token={0}, track={1}, user={2}", "***", track, User);
		// The ghost is requested for the current track id, so the online setup should be loaded
		// first.
		WWW request = RestRequeser.Get(UrlGetTrack + "?token=" + Token + GameEnvironment.ServerVersion() + "&track=" + track + "&user_id=" + User);
		StartCoroutine(RestRequeser.WaitForRequest(request, onGetGhost));
	}

	private void onGetGhost (WWW www)
	{
		if(string.IsNullOrEmpty(www.error))
		{
			ErrorData Error = JsonUtility.FromJson<ErrorData>(www.text);
			if(Error.errorCode == 0)
			{
				var N = JSON.Parse(www.text);

				// The nested node is converted to its string value before it is handed to the
				// handlers.
				if(OnGetGhost != null) OnGetGhost(N["data"]["data"]);
			}
			else
				if(OnError != null) OnError(GameEnvironment.LocalText(string.Format("AU.Err.{0}", Error.errorCode)));
		}
		else
			if(OnError != null) OnError(string.Format("{0}", GameEnvironment.LocalText("AU.Err.Server")));
	}

	/// <summary>
	/// Asks up to five of the listed servers, in random order, on TCP port 13 (Daytime). It returns
	/// the first reply whose sixth space-separated field is "0", converted to local time. If every
	/// attempt fails, it returns DateTime.MinValue.
	/// </summary>
	public static DateTime GetDate()
	{
		DateTime dt = DateTime.MinValue;

		string[] nistServers =
		{
			"nist1-ny.ustiming.org",
			"nist1-nj.ustiming.org",
			"nist1-pa.ustiming.org",

			"time-a.nist.gov",
			"time-b.nist.gov",
			"nist1.aol-va.symmetricom.com",
			"nist1.columbiacountyga.gov",
			"nist1-chi.ustiming.org",
			"nist.expertsmi.com",
			"nist.netservicesgroup.com"
		};

		System.Random rnd = new System.Random();
		// Ordering by a random key shuffles the list, and Take(5) caps the attempts at five
		// servers.
		var shuffled = nistServers.OrderBy(s => rnd.NextDouble()).Take(5); // Generate random server order

		foreach (var serverUrl in shuffled)
		{
			// The connect and read block the calling thread. Any failure, including a short reply
			// or bad numbers, is swallowed and the next server is tried.
			try
			{
				var result = string.Empty;
				using (var reader = new StreamReader(new TcpClient(serverUrl, 13).GetStream()))
				{
					result = reader.ReadToEnd();
				}

				if(!string.IsNullOrEmpty(result))
				{
					var utcDateTimeString = result.Split(' ');
					if (utcDateTimeString.Length >= 6)
					{
						var stratum = utcDateTimeString[5];

						if (stratum == "0")
						{
							var dateParts = utcDateTimeString[1].Split('-');
							var timeParts = utcDateTimeString[2].Split(':');


							// The two-digit year gets 2000 added, so "24" becomes 2024. The result
							// has Unspecified kind, which ToLocalTime treats as UTC.
							dt = new DateTime(Convert.ToInt32(dateParts[0]) + 2000, Convert.ToInt32(dateParts[1]), Convert.ToInt32(dateParts[2]), Convert.ToInt32(timeParts[0]), Convert.ToInt32(timeParts[1]), Convert.ToInt32(timeParts[2])).ToLocalTime();
							return dt;
						}
					}
				}
			}
			catch { }
		}

		return dt;
	}
}
