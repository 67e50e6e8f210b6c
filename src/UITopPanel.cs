/*
 * Controls the top HUD panel and its menu button. Visibility and unlock state come from PlayerData
 * in Start and are refreshed on feature lock events from the EventBus. A top panel change event
 * switches the canvas between screen-space overlay and camera mode, each with its own sorting
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UITopPanel : MonoBehaviour
{
	/// <summary>
	/// Points to the most recently awakened instance.
	/// </summary>
	public static UITopPanel current;

	public GameObject panel;
	public Button menuButton;
	public int sortingOrderOnOverlay;
	public int sortingOrderOnCamera;
	
	private void Awake()
	{
		current = this;
	}

	private void Start()
	{
		PlayerData playerData = PlayerData.Instance;

		bool topPanelVisible = playerData.IsFeatureVisible(PlayerFeature.TopHud);
		if(panel != null)
		{ 
			panel.SetActive(topPanelVisible);
		}

		if(menuButton != null)
		{
			menuButton.gameObject.SetActive(playerData.IsFeatureVisible(PlayerFeature.Menu));
			menuButton.interactable = playerData.IsFeatureUnlocked(PlayerFeature.Menu);
		}
	}

	private void OnEnable()
	{
		EventBus eventBus = EventBus.Instance;
		if(eventBus == null) { return; }

		eventBus.OnTopPanelChanged += OnTopPanelChanged;
		eventBus.OnFeatureLockChanged += OnFeatureLockChanged;
	}
	
	private void OnDisable()
	{
		EventBus eventBus = EventBus.Instance;
		if(eventBus == null) { return; }

		eventBus.OnTopPanelChanged -= OnTopPanelChanged;
		eventBus.OnFeatureLockChanged -= OnFeatureLockChanged;
	}

	void OnTopPanelChanged(bool enabled)
	{
		var renderCanvas = GetComponent<Canvas>();
		if(enabled)
		{
			// UIStore sends true while it is enabled, so the panel is drawn as an overlay above it
			// using sortingOrderOnOverlay.
			renderCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			renderCanvas.sortingOrder = sortingOrderOnOverlay;
		}
		else
		{
			renderCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			renderCanvas.sortingOrder = sortingOrderOnCamera;
		}
	}

	void OnFeatureLockChanged(PlayerFeature feature, bool isUnlocked, bool isVisible)
	{
		// The feature value is tested as bit flags, so one event carrying both TopHud and Menu
		// updates both the panel and the button.
		if((feature & PlayerFeature.TopHud) == PlayerFeature.TopHud)
		{
			if(panel != null)
			{
				// The panel uses the isVisible argument from the event.
				panel.SetActive(isVisible);
			}
		}

		if((feature & PlayerFeature.Menu) == PlayerFeature.Menu)
		
		{
			if(menuButton != null)
			{	
				// The menu button ignores the event arguments and reads both visibility and unlock
				// state again from PlayerData.
				menuButton.gameObject.SetActive(PlayerData.Instance.IsFeatureVisible(PlayerFeature.Menu));
				menuButton.interactable = PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Menu);
			}
		}
	}

	public void OnMenuBtn()
	{
		UIMgr.Open("UIMenu");
		// Opens UIMenu first, then calls LockUntilUI with that same name on the current UIBase.
		UIBase.current.LockUntilUI("UIMenu");
	}
}
