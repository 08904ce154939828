/*
 * Holds a sound entry's string value. GetString returns the value of the entry with the given id,
 * with no override lookup.
 */
namespace Zenmetor.ContractKiller3.Model {
public class SoundsRef : EntityRef {
	public string value; // optional

	public static string GetString(IReference reference, string param) {
		var common = reference.Get<SoundsRef>(param);
		return common.value;
	}
}
}
