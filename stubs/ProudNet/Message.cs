// Stands in for ProudNet's Nettention.Proud.Message: values written in order and read back in that order, sent as one length-prefixed frame.
using System;
using System.Buffers.Binary;
using System.IO;

namespace Nettention.Proud
{
	public class Message
	{
		readonly MemoryStream stream;
		readonly BinaryWriter writer;
		readonly BinaryReader reader;

		public Message() : this(new MemoryStream())
		{
		}

		Message(MemoryStream stream)
		{
			this.stream = stream;
			writer = new BinaryWriter(stream);
			reader = new BinaryReader(stream);
		}

		public void Write(int value) { writer.Write(value); }
		public void Write(short value) { writer.Write(value); }
		public void Write(byte value) { writer.Write(value); }
		public void Write(string value) { writer.Write(value); }
		public void Write(long value) { writer.Write(value); }

		public bool Read(out int value) { return TryRead(reader.ReadInt32, out value); }
		public bool Read(out short value) { return TryRead(reader.ReadInt16, out value); }
		public bool Read(out byte value) { return TryRead(reader.ReadByte, out value); }
		public bool Read(out string value) { return TryRead(reader.ReadString, out value); }

		static bool TryRead<T>(Func<T> read, out T value)
		{
			try
			{
				value = read();
				return true;
			}
			catch (EndOfStreamException)
			{
				value = default(T);
				return false;
			}
		}

		/// <summary>Sends the written bytes as one frame: a 4-byte little-endian length, then the bytes.</summary>
		public void SendTo(Stream output)
		{
			byte[] frame = new byte[4 + stream.Length];
			BinaryPrimitives.WriteInt32LittleEndian(frame, (int)stream.Length);
			stream.ToArray().CopyTo(frame, 4);
			output.Write(frame, 0, frame.Length);
		}

		/// <summary>Reads one frame, positioned for reading; null when the stream has ended.</summary>
		public static Message ReceiveFrom(Stream input)
		{
			byte[] head = new byte[4];
			if (input.ReadAtLeast(head, 4, false) < 4)
			{
				return null;
			}
			byte[] body = new byte[BinaryPrimitives.ReadInt32LittleEndian(head)];
			input.ReadExactly(body);
			return new Message(new MemoryStream(body));
		}
	}
}
