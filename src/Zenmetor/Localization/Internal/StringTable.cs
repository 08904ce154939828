using System.Collections.Generic;
using System.Text;

namespace Zenmetor.Localization.Internal
{
	/// <summary>
	/// The strings of one locale, read from its text table. Each line holds "id&lt;TAB&gt;text", or
	/// "context&lt;TAB&gt;id&lt;TAB&gt;text" for a string that depends on its context. Empty lines and lines
	/// starting with '#' are skipped; "\n", "\t" and "\\" in a text stand for a new line, a tab and a
	/// backslash.
	/// </summary>
	public class StringTable
	{
		private const char CONTEXT_SEPARATOR = '\u0004';

		private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

		public static StringTable Parse(string source)
		{
			StringTable table = new StringTable();
			if (string.IsNullOrEmpty(source))
			{
				return table;
			}

			string[] lines = source.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}

				string[] fields = line.Split('\t');
				if (fields.Length == 2)
				{
					table._strings[fields[0]] = Unescape(fields[1]);
				}
				else if (fields.Length == 3)
				{
					table._strings[MakeKey(fields[0], fields[1])] = Unescape(fields[2]);
				}
				else
				{
					UnityEngine.Debug.LogWarning("StringTable: skipped line " + (i + 1) + ": " + line);
				}
			}
			return table;
		}

		public bool TryGet(string id, out string text)
		{
			return _strings.TryGetValue(id, out text);
		}

		public bool TryGet(string context, string id, out string text)
		{
			return _strings.TryGetValue(MakeKey(context, id), out text);
		}

		private static string MakeKey(string context, string id)
		{
			return context + CONTEXT_SEPARATOR + id;
		}

		private static string Unescape(string text)
		{
			if (text.IndexOf('\\') < 0)
			{
				return text;
			}

			StringBuilder sb = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length)
				{
					char next = text[i + 1];
					if (next == 'n') { sb.Append('\n'); i++; continue; }
					if (next == 't') { sb.Append('\t'); i++; continue; }
					if (next == '\\') { sb.Append('\\'); i++; continue; }
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
