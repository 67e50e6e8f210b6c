namespace Torrobex.Game
{
	/// <summary>
	/// Starts the tutorials, which bring in the player's features and skills. This code holds no
	/// tutorial of its own, so Init brings in every feature and skill at once, as the cheat does.
	/// </summary>
	public class TutorialLauncher
	{
		static TutorialLauncher current;

		public static TutorialLauncher Current
		{
			get
			{
				if (current == null)
				{
					current = new TutorialLauncher();
				}
				return current;
			}
		}

		public void Init()
		{
			UICheat.EnableAllFeatures();
		}
	}
}
