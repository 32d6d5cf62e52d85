// Stand-in for the MiniJSON reader of the Facebook Unity SDK (the SDK is absent): JSON text to Dictionary<string,object>, List<object>, long, double, string, bool, null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Null when the text is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				int pos = 0;
				object value = ReadValue(json, ref pos);
				SkipSpace(json, ref pos);
				// Any text after the first value makes the result null here, whereas MiniJSON
				// parses the first value and ignores the rest.
				return pos == json.Length ? value : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static string Serialize(object value)
		{
			StringBuilder text = new StringBuilder();
			Write(value, text);
			return text.ToString();
		}

		private static void SkipSpace(string json, ref int pos)
		{
			while (pos < json.Length && char.IsWhiteSpace(json[pos]))
			{
				pos++;
			}
		}

		private static void Expect(string json, ref int pos, char c)
		{
			SkipSpace(json, ref pos);
			if (pos >= json.Length || json[pos] != c)
			{
				throw new FormatException("Expected '" + c + "' at " + pos);
			}
			pos++;
		}

		private static object ReadValue(string json, ref int pos)
		{
			SkipSpace(json, ref pos);
			if (pos >= json.Length)
			{
				throw new FormatException("Unexpected end");
			}
			char c = json[pos];
			if (c == '{')
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				pos++;
				SkipSpace(json, ref pos);
				if (pos < json.Length && json[pos] == '}')
				{
					pos++;
					return dict;
				}
				while (true)
				{
					SkipSpace(json, ref pos);
					string key = ReadString(json, ref pos);
					Expect(json, ref pos, ':');
					dict[key] = ReadValue(json, ref pos);
					SkipSpace(json, ref pos);
					if (pos < json.Length && json[pos] == ',')
					{
						pos++;
						continue;
					}
					Expect(json, ref pos, '}');
					return dict;
				}
			}
			if (c == '[')
			{
				List<object> list = new List<object>();
				pos++;
				SkipSpace(json, ref pos);
				if (pos < json.Length && json[pos] == ']')
				{
					pos++;
					return list;
				}
				while (true)
				{
					list.Add(ReadValue(json, ref pos));
					SkipSpace(json, ref pos);
					if (pos < json.Length && json[pos] == ',')
					{
						pos++;
						continue;
					}
					Expect(json, ref pos, ']');
					return list;
				}
			}
			if (c == '"')
			{
				return ReadString(json, ref pos);
			}
			if (ReadWord(json, ref pos, "true"))
			{
				return true;
			}
			if (ReadWord(json, ref pos, "false"))
			{
				return false;
			}
			if (ReadWord(json, ref pos, "null"))
			{
				return null;
			}
			return ReadNumber(json, ref pos);
		}

		private static bool ReadWord(string json, ref int pos, string word)
		{
			if (string.CompareOrdinal(json, pos, word, 0, word.Length) == 0)
			{
				pos += word.Length;
				return true;
			}
			return false;
		}

		private static object ReadNumber(string json, ref int pos)
		{
			int start = pos;
			while (pos < json.Length && "+-0123456789.eE".IndexOf(json[pos]) >= 0)
			{
				pos++;
			}
			// A number text that parses as neither long nor double fails the whole read here,
			// whereas MiniJSON returns 0 for it. A text such as 1e5 becomes the double 100000
			// here, whereas MiniJSON tries only a long when there is no decimal point.
			string number = json.Substring(start, pos - start);
			long whole;
			if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
			{
				return whole;
			}
			double real;
			if (number.Length > 0 && double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
			{
				return real;
			}
			throw new FormatException("Bad value at " + start);
		}

		private static string ReadString(string json, ref int pos)
		{
			if (pos >= json.Length || json[pos] != '"')
			{
				throw new FormatException("Expected a string at " + pos);
			}
			pos++;
			StringBuilder text = new StringBuilder();
			while (pos < json.Length && json[pos] != '"')
			{
				char c = json[pos++];
				if (c != '\\')
				{
					text.Append(c);
					continue;
				}
				if (pos >= json.Length)
				{
					break;
				}
				char e = json[pos++];
				switch (e)
				{
					case 'n': text.Append('\n'); break;
					case 't': text.Append('\t'); break;
					case 'r': text.Append('\r'); break;
					case 'b': text.Append('\b'); break;
					case 'f': text.Append('\f'); break;
					case 'u':
						if (pos + 4 > json.Length)
						{
							throw new FormatException("Bad escape at " + pos);
						}
						text.Append((char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						pos += 4;
						break;
					default: text.Append(e); break;
				}
			}
			Expect(json, ref pos, '"');
			return text.ToString();
		}

		private static void Write(object value, StringBuilder text)
		{
			if (value == null)
			{
				text.Append("null");
			}
			else if (value is string)
			{
				WriteString((string)value, text);
			}
			else if (value is bool)
			{
				text.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				text.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
					{
						text.Append(',');
					}
					first = false;
					WriteString(entry.Key.ToString(), text);
					text.Append(':');
					Write(entry.Value, text);
				}
				text.Append('}');
			}
			else if (value is IEnumerable)
			{
				text.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						text.Append(',');
					}
					first = false;
					Write(item, text);
				}
				text.Append(']');
			}
			else if (value is IConvertible)
			{
				text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(value.ToString(), text);
			}
		}

		private static void WriteString(string value, StringBuilder text)
		{
			text.Append('"');
			foreach (char c in value)
			{
				if (c == '"' || c == '\\')
				{
					text.Append('\\').Append(c);
				}
				else if (c < ' ')
				{
					text.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					text.Append(c);
				}
			}
			text.Append('"');
		}
	}
}
