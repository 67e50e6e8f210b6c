using UnityEngine;

/// <summary>
/// Base of the scene objects the player can tap. Level hands the touch to the Tappable it hit;
/// subclasses react to the touch and run their own per-frame logic in OnUpdate.
/// </summary>
public class Tappable : MonoBehaviour
{
	/// <summary>
	/// Set once the object has been handled, so it takes no further taps.
	/// </summary>
	public bool done = false;

	void Start()
	{
		OnStart();
	}

	void Update()
	{
		OnUpdate();
	}

	public virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	public virtual bool IsInteracting()
	{
		return false;
	}

	public virtual void HandleTouchDown(Vector2 screenPos)
	{
	}

	public virtual void HandleTouchUp(Vector2 screenPos)
	{
	}

	/// <summary>
	/// A whole tap on the object, a touch down and up, for a sender that has no screen position
	/// (SendMessage "OnTap").
	/// </summary>
	public void OnTap()
	{
		HandleTouchDown(Vector2.zero);
		HandleTouchUp(Vector2.zero);
	}

	/// <summary>
	/// Returns false to let go of the touch; the default keeps it.
	/// </summary>
	public virtual bool HandleTouchMove(Vector2 screenPos)
	{
		return true;
	}
}
