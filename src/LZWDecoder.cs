using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The GIF format's LZW decoding of one image's data.
/// </summary>
public static class LZWDecoder
{
	/// <summary>
	/// Reads the data sub-blocks at offset (a size byte, then that many bytes, up to an empty
	/// block), leaves offset after them, and decodes them into width * height colour indexes in
	/// stored row order. Codes are read from the lowest bit up and start lzwMinCodeSize + 1 bits
	/// wide, growing to at most 12.
	/// </summary>
	public static byte[] DecodeImageData(byte[] data, ref int offset, short width, short height, byte lzwMinCodeSize)
	{
		List<byte> stream = new List<byte>();
		for (int size = data[offset++]; size > 0; size = data[offset++])
		{
			for (int i = 0; i < size; i++)
			{
				stream.Add(data[offset++]);
			}
		}

		byte[] pixels = new byte[width * height];
		int clearCode = 1 << lzwMinCodeSize;
		int codeSize = lzwMinCodeSize + 1;
		int nextCode = clearCode + 2;
		int[] prefix = new int[4096];
		byte[] suffix = new byte[4096];
		byte[] stack = new byte[4097];
		int prevCode = -1;
		byte first = 0;
		int bits = 0;
		int bitCount = 0;
		int pos = 0;

		foreach (byte b in stream)
		{
			bits |= b << bitCount;
			bitCount += 8;
			while (bitCount >= codeSize)
			{
				int code = bits & ((1 << codeSize) - 1);
				bits >>= codeSize;
				bitCount -= codeSize;

				if (code == clearCode)
				{
					codeSize = lzwMinCodeSize + 1;
					nextCode = clearCode + 2;
					prevCode = -1;
					continue;
				}
				if (code == clearCode + 1)
				{
					return pixels;
				}
				if (prevCode == -1)
				{
					first = (byte)code;
					if (pos < pixels.Length)
					{
						pixels[pos++] = first;
					}
					prevCode = code;
					continue;
				}

				// A code not yet in the table is the previous string plus its own first byte.
				int sp = 0;
				int cur = code;
				if (code >= nextCode)
				{
					stack[sp++] = first;
					cur = prevCode;
				}
				while (cur >= clearCode)
				{
					stack[sp++] = suffix[cur];
					cur = prefix[cur];
				}
				first = (byte)cur;
				stack[sp++] = first;

				if (nextCode < 4096)
				{
					prefix[nextCode] = prevCode;
					suffix[nextCode] = first;
					nextCode++;
					if (nextCode == (1 << codeSize) && codeSize < 12)
					{
						codeSize++;
					}
				}

				while (sp > 0 && pos < pixels.Length)
				{
					pixels[pos++] = stack[--sp];
				}
				prevCode = code;
			}
		}
		return pixels;
	}
}
