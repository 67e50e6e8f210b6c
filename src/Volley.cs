/// <summary>
/// Flags shared by the shots of one volley.
/// </summary>
public class Volley
{
	public bool feedbackDone = false;
	public bool hitDone = false;
	public bool forceCrit = false;
}
