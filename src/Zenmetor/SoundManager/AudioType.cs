namespace Zenmetor.SoundManager
{
	/// <summary>
	/// Which global volume a sound follows. The values index the sound manager's volume table, so
	/// there are two: Sound and Sfx are other names of Sounds.
	/// </summary>
	public enum AudioType
	{
		Music = 0,
		Sounds = 1,
		Sound = Sounds,
		Sfx = Sounds
	}
}
