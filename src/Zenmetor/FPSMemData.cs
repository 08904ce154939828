using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Zenmetor
{
	/// <summary>
	/// One record of the FPS and memory tool's report: named values in the order they were added.
	/// </summary>
	public class FPSMemRecord
	{
		private List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

		public void Add(string key, string value)
		{
			_values.Add(new KeyValuePair<string, string>(key, value));
		}

		/// <summary>
		/// "key=value" pairs separated by ';', as the report line shows them.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in _values)
			{
				if (builder.Length > 0)
				{
					builder.Append(';');
				}
				builder.Append(pair.Key).Append('=').Append(pair.Value);
			}
			return builder.ToString();
		}
	}

	/// <summary>
	/// A component on the FPS and memory tool's object that adds its own values to each record.
	/// </summary>
	public abstract class FPSMemDataAbstract : MonoBehaviour
	{
		public FPSMemRecord CreateRecord()
		{
			FPSMemRecord record = new FPSMemRecord();
			Fill(record);
			return record;
		}

		protected abstract void Fill(FPSMemRecord record);
	}
}
