namespace System.Diagnostics
{
	/// <summary>
	/// Named by the `using GD = System.Diagnostics.GlobalDebug;` alias of Zenmetor/Gluon/GluonImpl.cs.
	/// Nothing in that file calls it, so it has no members.
	/// </summary>
	public static class GlobalDebug
	{
	}
}
