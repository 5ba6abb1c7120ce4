/*
 * Waits three seconds after start, then begins loading the main_menu scene asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Loading_The_Game : MonoBehaviour {

	void Start () {
		StartCoroutine(LoadingCoroutine ());
	}

	IEnumerator LoadingCoroutine()
	{
		yield return new WaitForSeconds(3f);
		SceneManager.LoadSceneAsync("main_menu");
	}
}
