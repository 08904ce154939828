/*
 * Picks the loading intro speaker, where Girl is 0 and Man is 1.
 */
namespace Zenmetor.ContractKiller3.Model{
	public enum LoadingIntroSpeaker{
		Girl = 0,
		Man,
	}
}
