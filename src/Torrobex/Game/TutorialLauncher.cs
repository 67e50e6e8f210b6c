namespace Torrobex.Game
{
	/// <summary>
	/// Starts the tutorials. This code holds no tutorial of its own, so Init has none to start.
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
		}
	}
}
