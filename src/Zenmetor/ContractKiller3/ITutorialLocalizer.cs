namespace Zenmetor.ContractKiller3{
	/// <summary>
	/// Interface for getting localized strings for texts from tutorial. Allows to open a tutorial in the special Editor mode.
	/// </summary>
	public interface ITutorialLocalizer{
		/// <summary>
		/// Translate the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		string Localize(string id);
	}
}
