/*
 * Exposes the outcome of a Gluon login: its login type, error type and success flag.
 */
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3.AOps{
	public interface IGluonAuthOperationResult{
		LoginType loginType{get;}
		ErrorType loginError{get;}
		bool success{get;}
	}
}
