/*
 * Wraps another exception with a message and reports the wrapped exception's stack trace when one
 * is present.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
public class AnaliticException : Exception
{
	public AnaliticException(string message, Exception innerException) : base(message,innerException){}
	
	public override string StackTrace
	{
		get{ if(InnerException != null) { return InnerException.StackTrace; } 
			else {return base.StackTrace;}
		}
	}
}
}
