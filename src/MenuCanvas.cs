/*
 * Loads a scene by name in single mode, replacing the loaded scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuCanvas : MonoBehaviour {
	public void LoadScene (string name) {
		SceneManager.LoadScene (name);
	}
}
