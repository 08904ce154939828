// Stand-in for the maker's PlayHaven interface, Zenmetor.PlayHavenInterface (PlayHaven shows cross-promotion and
// offer content at placements and tracks purchases). Only the type that the game names.
namespace Zenmetor.PlayHavenInterface
{
	/// <summary>How a purchase ended, as PlayHaven's purchase tracking reports it.</summary>
	public enum PurchaseResult
	{
		Error
	}
}
