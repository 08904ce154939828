/*
 * Holds an md5 string and a list of FreeAdvertiseRef entries, plus a two-value Source enum.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
	public class FreeAdvertise
	{
		public string md5;
		public List<FreeAdvertiseRef> refs;

		public enum Source
		{
			GetMore,
			WatchVideo
		}
	}
}
