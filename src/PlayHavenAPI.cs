/*
 * Client for a remote admin web API. Login posts credentials to the auth endpoint and keeps the
 * returned identity token. FindSolRunnerGame then uses that token to list the registered games and
 * keeps the app token and secret of the first android entry with a fixed working title. Both calls
 * run as coroutines and report only through events, so callers subscribe first and read
 * SolRunnerGame after the found event. Until a login succeeds, the lookup raises OnNotLoggedIn and
 * sends no request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ref: https://github.com/playhaven/admin-api-documentation/wiki/API:-Login

public class PlayHavenAPI : MonoBehaviour {
	
	public class Game {
		public string token = string.Empty;
		public string secret = string.Empty;
	}
	
	public delegate void PlayHavenAPIHandler ();
	public event PlayHavenAPIHandler OnUnknownError = null;
	public event PlayHavenAPIHandler OnNotLoggedIn = null;
	public event PlayHavenAPIHandler OnLoggedInSuccessful = null;
	public event PlayHavenAPIHandler OnLoggedInFailed = null;
	public event PlayHavenAPIHandler OnSolRunnerGameFound = null;
	public event PlayHavenAPIHandler OnSolRunnerGameNotFound = null;
	
	public string adminAPIEndpoint = "https://admin-api.playhaven.com/v2";
	/// <summary>
	/// These paths are joined to adminAPIEndpoint with a slash by the endpoint properties at the
	/// bottom.
	/// </summary>
	private static string auth = "account/auth";
	private static string game = "account/game";
	private string authToken = string.Empty;
	private Game solRunnerGame = null;
	private static PlayHavenAPI instance = null;
	
	public static PlayHavenAPI Instance {
		get {
			// Unity's overloaded bool test also treats a destroyed instance as missing, so the
			// scene search runs again in that case.
			if (!instance) {
				instance = FindObjectOfType (typeof(PlayHavenAPI)) as PlayHavenAPI;
			}
			return instance;
		}
	}
	
	public void Login (string email, string password) {
		StartCoroutine (_Login (email, password));
	}
	
	IEnumerator _Login (string email, string password) {
		WWWForm form = new WWWForm ();
		form.AddField ("email", email);
		form.AddField ("password", password);
		WWW www = new WWW (AuthAPIEndpoint, form);
		yield return www;
		if (Debug.isDebugBuild) {
			Debug.Log (www.text);
		}
		// A transport error, a non-empty error field, a missing response object and an empty token
		// all end in OnLoggedInFailed. Only a non-empty identity_token raises success.
		if (string.IsNullOrEmpty (www.error)) {
			Hashtable json = MiniJSON.jsonDecode (www.text) as Hashtable;
			if (json.ContainsKey ("error") && !string.IsNullOrEmpty (json["error"] as string)) {
				if (OnLoggedInFailed != null) {
					OnLoggedInFailed ();
				}
			} else if (json.Contains ("response")) {
				Hashtable response = json["response"] as Hashtable;
				// The token is stored before the emptiness check, so a response with an empty
				// identity_token also clears a token kept from an earlier login.
				authToken = response["identity_token"].ToString ();
				if (string.IsNullOrEmpty (authToken)) {
					if (OnLoggedInFailed != null) {
						OnLoggedInFailed ();
					}
				} else {
					if (Debug.isDebugBuild) {
						Debug.Log ("PlayHaven auth token received");
					}
					if (OnLoggedInSuccessful != null) {
						OnLoggedInSuccessful ();
					}
				}
			} else {
				if (OnLoggedInFailed != null) { 
					OnLoggedInFailed ();
				}
			}
		} else {
			if (OnLoggedInFailed != null) {
				OnLoggedInFailed ();
			}
		}
	}
	
	public void FindSolRunnerGame () {
		if (!string.IsNullOrEmpty (authToken)) {
			// Cleared before the request, so SolRunnerGame reads null until a matching entry is
			// found.
			solRunnerGame = null;
			StartCoroutine (_FindSolRunnerGame ());
		} else {
			if (OnNotLoggedIn != null) {
				OnNotLoggedIn ();
			}
		}
	}
	
	IEnumerator _FindSolRunnerGame () {
		string url = string.Format ("{0}?auth={1}", GameAPIEndpoint, authToken);
		WWW www = new WWW (url);
		yield return www;
		// The error and text are read out before Dispose releases the request.
		string error = www.error;
		string text = www.text;
		www.Dispose ();
		if (Debug.isDebugBuild) {
			Debug.Log (text);
		}
		if (string.IsNullOrEmpty (error)) {
			Hashtable json = MiniJSON.jsonDecode (text) as Hashtable;
			if (json.ContainsKey ("error") && !string.IsNullOrEmpty (json["error"] as string)) {
				if (OnUnknownError != null) {
					OnUnknownError ();
				}
			} else if (json.ContainsKey ("response")) {
				ArrayList resArr = json["response"] as ArrayList;
				int cnt = resArr.Count;
				if (Debug.isDebugBuild) {
					Debug.Log (string.Format ("Found {0} registered game titles", cnt));
				}
				for (int i = 0; i < cnt; i++) {
					if (resArr[i] is Hashtable) {
						Hashtable game = resArr[i] as Hashtable;
						string title = game["working_title"] as string;
						string os = game["application_os"] as string;
						if (Debug.isDebugBuild) {
							Debug.Log (string.Format ("Found title \"{0}\" for OS \"{1}\"", title, os));
						}
						// The first match wins. Entries after it are never examined.
						if (title != null && title == "Sol Runner" && os != null && os == "android") {
							solRunnerGame = new Game ();
							solRunnerGame.token = game["app_token"] as string;
							solRunnerGame.secret = game["app_secret"] as string;
							break;
						}
					}
				}
				// An empty or non-matching list raises OnSolRunnerGameNotFound. Every other
				// failure path here raises OnUnknownError.
				if (solRunnerGame == null) {
					if (OnSolRunnerGameNotFound != null) {
						OnSolRunnerGameNotFound ();
					}
				} else {
					if (OnSolRunnerGameFound != null) {
						OnSolRunnerGameFound ();
					}
				}
			} else {
				if (OnUnknownError != null) {
					OnUnknownError ();
				}
			}
		} else {
			if (OnUnknownError != null) {
				OnUnknownError ();
			}
		}
	}
	
	string AuthAPIEndpoint {
		get { return string.Format ("{0}/{1}", adminAPIEndpoint, auth); }
	}
	
	string GameAPIEndpoint {
		get { return string.Format ("{0}/{1}", adminAPIEndpoint, game); }
	}
	
	public Game SolRunnerGame {
		get { return solRunnerGame; }
	}
}
