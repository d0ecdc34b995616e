// Stand-in for LitJson's JsonWriter, writing with System.Text.Json into a StringBuilder.
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public class JsonWriter
	{
		readonly StringBuilder sb;
		readonly MemoryStream ms = new MemoryStream();
		readonly Utf8JsonWriter w;

		public JsonWriter() : this(new StringBuilder())
		{
		}

		public JsonWriter(StringBuilder sb)
		{
			this.sb = sb;
			w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		// Moves what was written into the StringBuilder at once, as LitJson's writer does.
		void Put()
		{
			w.Flush();
			sb.Append(Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length));
			ms.SetLength(0);
		}

		public void WriteObjectStart() { w.WriteStartObject(); Put(); }
		public void WriteObjectEnd() { w.WriteEndObject(); Put(); }
		public void WriteArrayStart() { w.WriteStartArray(); Put(); }
		public void WriteArrayEnd() { w.WriteEndArray(); Put(); }
		public void WritePropertyName(string property_name) { w.WritePropertyName(property_name); Put(); }
		public void Write(string str) { w.WriteStringValue(str); Put(); }
		public void Write(int number) { w.WriteNumberValue(number); Put(); }
		public void Write(long number) { w.WriteNumberValue(number); Put(); }

		public override string ToString()
		{
			return sb.ToString();
		}
	}
}
