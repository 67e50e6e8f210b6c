/*
 * Relays clicks from one button to another. When this object's Button is clicked, the Button on
 * the scene object at buttonPath is looked up and its onClick is invoked.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

// meant to catch a button's click
// and forward it to another button
public class ButtonClickForwarder : MonoBehaviour
{
	[ScenePath] public string buttonPath;

	private void Awake()
	{
		var button = GetComponent<Button>();
		if(null == button)
		{ 
			return;
		}

		button.onClick.AddListener(ForwardClick);
	}

	private void ForwardClick()
	{
		if(string.IsNullOrEmpty(buttonPath)) { return; }

		// The lookup runs on every click, so a target created after Awake is still found.
		var sceneObj = Util.FindSceneObject(buttonPath);
		if(null == sceneObj)
		{
			return;
		}

		var sceneObjBtn = sceneObj.GetComponent<Button>();
		if(null == sceneObjBtn)
		{
			return;
		}

		sceneObjBtn.onClick.Invoke();
	}
}
