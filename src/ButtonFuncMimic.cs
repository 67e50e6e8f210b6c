/*
 * Makes this Button share another button's click handlers. Start polls once per frame until the
 * object at buttonPath exists, then hands its onClick event to this button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Torrobex.Game;

[RequireComponent(typeof(Button))]
public class ButtonFuncMimic : MonoBehaviour
{
	[ScenePath] public string buttonPath;

	private IEnumerator Start()
	{
		if(string.IsNullOrEmpty(buttonPath)) { yield break; }
		
		GameObject targetObject = null;
		while((targetObject = Util.FindSceneObject(buttonPath)) == null)
		{
			yield return null;
		}

		var targetButton = targetObject.GetComponent<Button>();
		if(null == targetButton)
		{
			yield break;
		}

		var button = GetComponent<Button>();
		if(null == button)
		{
			yield break;
		}

		// The same event object is assigned rather than its listeners copied, so listeners added
		// later to either button fire for both.
		button.onClick = targetButton.onClick;
	}
}
