/*
 * Maps a class name from config data to a model type in the executing assembly, or null when none
 * matches.
 */
using System;
using System.Reflection;

public static class ProjectAssembly 
{
	private const string RefClassesNamespace = "Zenmetor.ContractKiller3.Model.";
	public static Type GetRefClassByName(string refClassName)
	{
		return Assembly.GetExecutingAssembly().GetType(RefClassesNamespace + refClassName);
	}
}
