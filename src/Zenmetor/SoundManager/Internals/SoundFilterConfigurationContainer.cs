/*
 * Serialized list of filter configuration assets; CreateFilters builds a new filter from each
 * entry and returns an empty list when none is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	[System.Serializable]
	public class SoundFilterConfigurationContainer : ISoundFilterConfigurationContainer
	{
		[SerializeField]
		List<ScriptableObject> _configurationList;

		public IEnumerable<ISoundFilter> CreateFilters()
		{
			List<ISoundFilter> filtersList = new List<ISoundFilter>();
			if (_configurationList != null)
			{
				foreach (ScriptableObject configObject in _configurationList)
				{
					// Every entry must implement ISoundFilterConfiguration; any other asset makes
					// this cast throw.
					ISoundFilterConfiguration config = (ISoundFilterConfiguration)configObject;
					filtersList.Add(config.GetFilter());
				}
			}

			return filtersList;
		}
	}
}
