using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization.Internal;

namespace Zenmetor.Localization
{
	/// <summary>
	/// The game's texts by id, in the current locale. Each locale has one table,
	/// Resources/Localization/&lt;locale&gt;.txt. An id missing from the current table is looked up in
	/// the default locale's table, and an id found in neither is returned as it is: ids such as
	/// "NETWORK ERROR" or "x{0}" are their own English text.
	/// </summary>
	public static class Strings
	{
		private const string TABLES_PATH = "Localization/";

		/// <summary>
		/// Raised with the new locale after Locale changes; live labels show their texts again.
		/// </summary>
		public static event Action<string> LocaleChanged;

		private static readonly Dictionary<string, StringTable> _tables = new Dictionary<string, StringTable>();

		private static string _locale = Config.DEFAULT_LOCALE;

		/// <summary>
		/// The game starts in the default locale ("en"); the start-up code switches to Chinese on
		/// Chinese devices. A locale without a table shows the default locale's texts.
		/// </summary>
		public static string Locale
		{
			get { return _locale; }
			set
			{
				if (string.IsNullOrEmpty(value) || value == _locale)
				{
					return;
				}
				_locale = value;
				LocaleChanged.InvokeEvent(_locale);
			}
		}

		public static string GetString(this string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Empty;
			}

			string text;
			StringTable table = GetTable(_locale);
			if (table != null && table.TryGet(id, out text))
			{
				return text;
			}
			table = GetDefaultTable();
			if (table != null && table.TryGet(id, out text))
			{
				return text;
			}
			return id;
		}

		public static string GetStringFormat(string id, params object[] args)
		{
			return Format(GetString(id), id, args);
		}

		/// <summary>
		/// The text of an id in a given context (the same id may read differently, e.g. "Blue" and
		/// "Cyan" variants); without a text for the context, the id's own text.
		/// </summary>
		public static string GetParticularString(string context, string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Empty;
			}

			string text;
			StringTable table = GetTable(_locale);
			if (table != null && table.TryGet(context, id, out text))
			{
				return text;
			}
			table = GetDefaultTable();
			if (table != null && table.TryGet(context, id, out text))
			{
				return text;
			}
			return GetString(id);
		}

		public static string GetParticularStringFormat(string context, string id, params object[] args)
		{
			return Format(GetParticularString(context, id), id, args);
		}

		/// <summary>
		/// A text whose placeholders don't match its arguments is shown unformatted rather than
		/// breaking the screen that asked for it.
		/// </summary>
		private static string Format(string format, string id, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				Debug.LogError("Strings: text of " + id + " doesn't fit " + args.Length + " argument(s): " + format);
				return format;
			}
		}

		private static StringTable GetDefaultTable()
		{
			return _locale == Config.DEFAULT_LOCALE ? null : GetTable(Config.DEFAULT_LOCALE);
		}

		/// <summary>
		/// Tables are read once; a locale without a table is looked for again next time (a cheap
		/// miss), so a table that arrives later is still found.
		/// </summary>
		private static StringTable GetTable(string locale)
		{
			StringTable table;
			if (_tables.TryGetValue(locale, out table))
			{
				return table;
			}

			TextAsset asset = Resources.Load<TextAsset>(TABLES_PATH + locale);
			if (asset == null)
			{
				return null;
			}
			table = StringTable.Parse(asset.text);
			_tables[locale] = table;
			return table;
		}
	}
}
