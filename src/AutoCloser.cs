/*
 * Waits timeoutSeconds after Awake, then asks UIMgr to close the UI whose name matches this
 * GameObject's name.
 */
using UnityEngine;
using System.Collections;
using Torrobex.Game;

public class AutoCloser : MonoBehaviour
{
	[SerializeField] private float timeoutSeconds;

	void Awake()
	{ 
		StartCoroutine(UpdateCR());
	}

	private IEnumerator UpdateCR()
	{
		Debug.Log("happening");
		yield return new WaitForSeconds(timeoutSeconds);
		Debug.Log(name);
		UIMgr.Close(name);
		yield return null;
	}
}
