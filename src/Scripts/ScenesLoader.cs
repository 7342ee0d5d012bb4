/*
 * Loads a scene by name asynchronously inside a coroutine and calls the callback once loading and
 * activation finish. The constants name the three scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

public class ScenesLoader : MonoBehaviour {
	public const string First		= "First";
	public const string Preload		= "Preload";
	public const string Game		= "Game";

	public void LoadScene(string name, OnSceneLoaded callback) {
		StartCoroutine(loadScene(name, callback));
	}

	private IEnumerator loadScene(string name, OnSceneLoaded callback) {
		AsyncOperation task = SceneManager.LoadSceneAsync(name);
		task.allowSceneActivation = true;
		yield return task;
		callback();
	}
}
