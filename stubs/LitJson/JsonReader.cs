// Stand-in for LitJson's JsonReader (the project's copy, with a public NextChar), tokenizing with System.Text.Json.
using System;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public class JsonReader
	{
		static readonly JsonReaderOptions options = new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, AllowMultipleValues = true };

		readonly string text;
		readonly byte[] bytes;
		int pos;
		int charPos = -1;
		bool closed;
		JsonReaderState state = new JsonReaderState(options);

		public JsonToken Token { get; private set; }
		public object Value { get; private set; }

		public JsonReader(string json_text)
		{
			text = Tolerate(json_text);
			bytes = Encoding.UTF8.GetBytes(text);
		}

		// LitJson took raw control characters (a line break, a tab) inside strings; System.Text.Json wants them escaped.
		static string Tolerate(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			bool inString = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (inString && c < ' ')
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
					continue;
				}
				sb.Append(c);
				if (c == '"')
					inString = !inString;
				else if (c == '\\' && inString && i + 1 < s.Length)
					sb.Append(s[++i]);
			}
			return sb.ToString();
		}

		public bool Read()
		{
			Token = JsonToken.None;
			Value = null;
			if (closed)
				return false;
			Utf8JsonReader r = new Utf8JsonReader(new ReadOnlySpan<byte>(bytes, pos, bytes.Length - pos), true, state);
			if (!r.Read())
				return false;
			pos += (int)r.BytesConsumed;
			state = r.CurrentState;
			charPos = -1;
			switch (r.TokenType)
			{
				case JsonTokenType.StartObject: Token = JsonToken.ObjectStart; break;
				case JsonTokenType.EndObject: Token = JsonToken.ObjectEnd; break;
				case JsonTokenType.StartArray: Token = JsonToken.ArrayStart; break;
				case JsonTokenType.EndArray: Token = JsonToken.ArrayEnd; break;
				case JsonTokenType.PropertyName: Token = JsonToken.PropertyName; Value = r.GetString(); break;
				case JsonTokenType.String: Token = JsonToken.String; Value = r.GetString(); break;
				case JsonTokenType.True:
				case JsonTokenType.False: Token = JsonToken.Boolean; Value = r.GetBoolean(); break;
				case JsonTokenType.Null: Token = JsonToken.Null; break;
				case JsonTokenType.Number:
					int i;
					long l;
					// As LitJson: a number with a fraction or exponent is a double, else int when it fits, else long.
					if (r.ValueSpan.IndexOfAny((byte)'.', (byte)'e', (byte)'E') < 0 && r.TryGetInt32(out i))
					{
						Token = JsonToken.Int; Value = i;
					}
					else if (r.ValueSpan.IndexOfAny((byte)'.', (byte)'e', (byte)'E') < 0 && r.TryGetInt64(out l))
					{
						Token = JsonToken.Long; Value = l;
					}
					else
					{
						Token = JsonToken.Double; Value = r.GetDouble();
					}
					break;
			}
			return true;
		}

		// The next raw character of the text after the last token read (after the ':' of a property name); -1 at the end.
		public int NextChar()
		{
			if (charPos < 0)
				charPos = Encoding.UTF8.GetCharCount(bytes, 0, pos);
			return charPos < text.Length ? text[charPos++] : -1;
		}

		public void Close()
		{
			closed = true;
		}
	}
}
