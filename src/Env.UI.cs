/// <summary>
/// The services of the menu's user interface.
/// </summary>
public static partial class Env
{
	public static Services.Events events;
}
