/*
 * Builds Unity WWW GET and form POST requests and waits for them in a coroutine. Callers create
 * the request with Get or Post, then run WaitForRequest, which passes the finished WWW to a
 * callback or reports a timeout through UserService.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public static class RestRequeser {

    internal static WWW Get(string url)
	{
        return new WWW(url);
    }

    public static WWW Post(string url, Dictionary<string, string> data)
	{
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string, string> post in data)
		{
			form.AddField(post.Key, post.Value);
		}

		return new WWW(url, form);
    }

    public static IEnumerator WaitForRequest(WWW www, Action<WWW> OnCompleet)
    {
		float t = 0;
		while (t < 11 && !www.isDone)
		{
			t+= Time.unscaledDeltaTime;
			// The request times out after 5 seconds of unscaled time. A timeout clears
			// UserService's OnlineSetup, raises OnError and never calls OnCompleet.
			if(t >= 5)
			{
				Debug.LogFormat("Time out: {0}", t);
				UserService.Instance.OnlineSetup = null;
				if(UserService.OnError != null) UserService.OnError(string.Format("Time out error :(", 0));

				yield break;
            }
            yield return null;
        }

		Debug.LogFormat("Compleet: {0}", t);
		if(OnCompleet != null)
            OnCompleet(www);
    }
}
