/*
 * Declares two string properties, one for a missing type name and one for its recovery state.
 */
namespace ParadoxNotion.Serialization
{
	public interface IMissingRecoverable
	{
		string missingType { get; set; }
		string recoveryState { get; set; }
	}
}
