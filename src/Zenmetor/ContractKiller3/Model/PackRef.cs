/*
 * Pack record that, when CacheReference runs, parses its flags string of "key=value" pairs
 * separated by ";" into a dictionary. IsLocalization checks for the "loc" key, and ContainsLocale
 * splits that key's value on "," to look for an exact locale. size asks the DLC service for the
 * pack size by id.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PackRef : EntityRef
	{
		private const string PAIRS_SEPARATOR = ";";

		private const string PAIR_SEPARATOR = "=";

		private const string LOCALIZATION_FLAG = "loc";

		private const string LOCALE_SEPARATOR = ",";

		private Dictionary<string, string> _flags = new Dictionary<string, string>();

		public string flags;

		public bool can_be_unloaded_after_load;

		public PackRef() : base()
		{
		}

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// A null flags string leaves the dictionary empty, so IsLocalization returns false.
			if (this.flags != null)
			{
				this.ParseFlags();
			}
		}

		private void ParseFlags()
		{
			string[] array = this.flags.Split(new string[]
			{
				";"
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < array.Length; i++)
			{
				string pair = array[i];
				this.ParsePair(pair);
			}
		}

		private void ParsePair(string pair)
		{
			string[] array = pair.Split(new string[]
			{
				"="
			}, StringSplitOptions.RemoveEmptyEntries);
			// A missing value is stored as an empty string, and a repeated key keeps its last
			// value. For example, "loc=en,de;streamed" stores loc as "en,de" and streamed as "".
			this._flags[array[0]] = array.Length > 1 ? array[1] : string.Empty;
		}

		public int size
		{
			get
			{
				return Env.dlc.dlc.GetPackSize(this.id);
			}
		}

		public bool IsLocalization()
		{
			return this._flags.ContainsKey("loc");
		}

		/// <summary>
		/// Uses exact, case-sensitive matching: with loc=en,de, "de" gives true and "DE" gives
		/// false. A pack without a loc flag always gives false.
		/// </summary>
		public bool ContainsLocale(string locale)
		{
			if (this.IsLocalization())
			{
				string[] locales = this._flags["loc"].Split(new string[]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < locales.Length; i++)
				{
					string existedLocale = locales[i];
					if (existedLocale == locale)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
