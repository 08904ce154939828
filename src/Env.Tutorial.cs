/// <summary>
/// The tutorials: the main tutorial exists only while it runs (null once finished or when the saved
/// game has completed it), the support drone tutorial while it waits to start or runs, the
/// contextual hints of the missions always.
/// </summary>
public static partial class Env
{
	public static Services.Tutorial tutorial;
	public static Services.SupportDroneTutorial supportDroneTutorial;
	public static Services.ContextualTutorial contextualTutorial;
}
