namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// A sound's part in ducking: a Ducking sound lowers the music while it plays, and a Music sound
	/// is the one lowered.
	/// </summary>
	public enum DuckingType
	{
		None,
		Ducking,
		Music
	}
}
