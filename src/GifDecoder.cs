/*
 * Decodes the first image of a GIF byte array into a Unity texture. Decode reads the header and
 * its optional global color table. It then walks the blocks by their introducer byte, keeping the
 * latest graphic control extension and skipping comment, plain-text and application extensions,
 * until it reaches the first image descriptor or the trailer. The image's pixel indices come from
 * LZWDecoder. GetTexture maps them through the local table when one is present and otherwise
 * through the global table, with the flagged transparent entry cleared first. Every reader shares
 * one offset passed by ref and advances it past what it consumed, so calls must follow the byte
 * order of the stream.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class GifDecoder
{
    /// <summary>
    /// Acts as a guard. It throws when fewer than count bytes remain from offset, and the message
    /// carries that offset. It only ever returns true, so callers ignore the result. Example: with
    /// length 10, offset 8 and count 3, the test 10 &lt; 11 holds and the method throws.
    /// </summary>
    static bool IsRead(byte[] data, int offset, int count)
    {
        if (data.Length < offset + count)
        {
            throw new Exception("Failed to read GIF (" + offset + ")");
        }

        return true;
    }

    /// <summary>
    /// Reads the 13-byte logical screen header (3 signature, 3 version, two 16-bit sizes, packed
    /// flags, background index, aspect ratio), followed by the global color table when the flag is
    /// set, leaving offset just past both.
    /// </summary>
    static GIF_Header ReadHeader(byte[] data, ref int offset)
    {
        GIF_Header result = null;

        try
        {
            result = new GIF_Header();
            IsRead(data, offset, 3);
            result.signature = Encoding.UTF8.GetString(data, offset, 3);
            offset += 3;
            IsRead(data, offset, 3);
            result.version = Encoding.UTF8.GetString(data, offset, 3);
            offset += 3;
            IsRead(data, offset, 2);
            result.logical_screen_width = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.logical_screen_height = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 1);
            byte packedBits = data[offset];
            offset += 1;
            // The packed byte is peeled from the low end: 3 bits of table size, 1 sort bit, 3 bits
            // of color resolution, and the top bit is the global table flag. Example: 0xF7 gives
            // size 7, sort 0, resolution 7, flag 1.
            result.size_of_global_color_table = (byte)(packedBits & 0x7);
            packedBits >>= 3;
            result.sort_flag_to_global_color_table = (byte)(packedBits & 0x1);
            packedBits >>= 1;
            result.color_resolution = (byte)(packedBits & 0x7);
            packedBits >>= 3;
            result.global_color_table_flag = packedBits;
            IsRead(data, offset, 1);
            result.background_color_index = data[offset];
            offset += 1;
            IsRead(data, offset, 1);
            result.pixel_aspect_ratio = data[offset];
            offset += 1;

            // カラーテーブル
            if (result.global_color_table_flag == 1)
            {
                // The table holds 2^(size+1) RGB triples, so a size field of 7 gives 256 entries
                // and 768 bytes. Mathf.Pow returns a float, hence the int cast.
                int globalColorTableSize = 3 * (int)Mathf.Pow(2, result.size_of_global_color_table + 1);
                IsRead(data, offset, globalColorTableSize);
                result.global_color_table = new Color32[globalColorTableSize / 3];
                for (int i = 0, j = offset; i < result.global_color_table.Length; i++, j += 3)
                {
                    // GIF colors carry no alpha, so each entry is made fully opaque.
                    result.global_color_table[i] = new Color32(data[j], data[j + 1], data[j + 2], 0xFF);
                }
                offset += globalColorTableSize;
            }

        }
        catch (Exception ex)
        {
            throw ex;
        }

        return result;
    }

    // ブロック１ イメージ情報
    static GIF_ImageBlock ReadImageBlock(byte[] data, ref int offset)
    {
        // Called after the 0x2C introducer has been consumed. It reads the position and size
        // shorts, the packed flags, an optional local color table, and the LZW code size, then
        // hands the rest to LZWDecoder.
        GIF_ImageBlock result = null;
        try
        {
            result = new GIF_ImageBlock();
            IsRead(data, offset, 2);
            result.image_left_position = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.image_top_position = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.image_width = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.image_height = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 1);
            byte packedBits = data[offset];
            offset += 1;
            // Bit layout from the low end: 3 bits of table size, 2 reserved bits, sort, interlace,
            // and the local table flag on top. Example: 0x87 gives size 7 and flag 1 with
            // interlace 0, and 0x40 gives interlace 1 with no local table.
            result.size_of_local_color_table = (byte)(packedBits & 0x7);
            packedBits >>= 3;
            result.reserved = (byte)(packedBits & 0x3);
            packedBits >>= 2;
            result.sort_flag = (byte)(packedBits & 0x1);
            packedBits >>= 1;
            result.interlace_flag = (byte)(packedBits & 0x1);
            packedBits >>= 1;
            result.local_color_table_flag = packedBits;

            // カラーテーブル
            if (result.local_color_table_flag == 1)
            {
                // Same sizing rule as the global table: size 2 means 8 entries and 24 bytes.
                int localColorTableSize = 3 * (int)Mathf.Pow(2, result.size_of_local_color_table + 1);
                IsRead(data, offset, localColorTableSize);
                result.local_color_table = new Color32[localColorTableSize / 3];
                for (int i = 0, j = offset; i < result.local_color_table.Length; i++, j += 3)
                {
                    result.local_color_table[i] = new Color32(data[j], data[j + 1], data[j + 2], 0xFF);
                }
                offset += localColorTableSize;
            }

            // イメージ・データ 
            IsRead(data, offset, 1);
            result.lzw_minimum_code_size = data[offset];
            offset += 1;
            // offset is passed by ref so the decoder can move it through the data sub-blocks. The
            // returned array holds one palette index per pixel, in stored order, which GetTexture
            // consumes.
            result.image_data = LZWDecoder.DecodeImageData(data, ref offset, result.image_width, result.image_height, result.lzw_minimum_code_size);
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        return result;
    }

    // グラフィック制御拡張ブロック
    static GIF_GraphicControlExtensionBlock ReadGraphicControlExtensionBlock(byte[] data, ref int offset)
    {
        // Called after the 0x21 0xF9 bytes. Its fixed layout is: size byte (must be 4), packed
        // flags, 16-bit delay, transparent index, and a zero terminator. It throws if either the
        // size or the terminator differs.
        GIF_GraphicControlExtensionBlock result = null;
        try
        {
            result = new GIF_GraphicControlExtensionBlock();
            IsRead(data, offset, 1);
            byte block_size = data[offset];
            offset += 1;

            if (block_size != 0x04)
            {
                throw new System.Exception("Wrong Graphic Control Extension Block Size");
            }

            IsRead(data, offset, 1);
            byte packedBits = data[offset];
            offset += 1;
            // Bit 0 is transparency, bit 1 is user input, bits 2 to 4 are the disposal method, and
            // the top three bits are reserved. Example: 0x09 gives transparent 1, user input 0,
            // disposal 2.
            result.transparent_color_flag = (byte)(packedBits & 0x1);
            packedBits >>= 1;
            result.user_input_flag = (byte)(packedBits & 0x1);
            packedBits >>= 1;
            result.disposal_method = (byte)(packedBits & 0x7);
            packedBits >>= 3;
            result.reserved = packedBits;
            IsRead(data, offset, 2);
            result.delay_time = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 1);
            result.transparent_color_index = data[offset];
            offset += 1;
            IsRead(data, offset, 1);
            byte block_terminator = data[offset];
            offset += 1;

            if (block_terminator != 0x00)
            {
                throw new System.Exception("Wrong Graphic Control Extension Block Terminator Code");
            }

        }
        catch(System.Exception ex)
        {
            throw ex;
        }
        return result;
    }

    // コメント拡張ブロック
    static GIF_CommentExtensionBlock ReadCommentExtensionBlock(byte[] data, ref int offset)
    {
        // Collects each data sub-block as an ASCII string until the zero-length sub-block that
        // ends the extension.
        GIF_CommentExtensionBlock result = null;
        try
        {
            result = new GIF_CommentExtensionBlock();
            result.comment_data = new List<string>();

            // Each sub-block is a length byte followed by that many bytes, and a length of 0 ends
            // the chain. Example: 03 'a' 'b' 'c' 00 yields one string "abc" and moves offset
            // forward 5.
            while (true)
            {
                IsRead(data, offset, 1);
                byte block_size = data[offset];
                offset += 1;

                if (block_size == 0x00)
                {
                    break;
                }

                IsRead(data, offset, block_size);
                result.comment_data.Add(Encoding.ASCII.GetString(data, offset, block_size));
                offset += block_size;
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        
        return result;
    }

    /// <summary>
    /// Walks the same sub-block chain as ReadCommentExtensionBlock but only advances offset. Decode
    /// uses it for label 0xFE.
    /// </summary>
    static void SkipCommentExtensionBlock(byte[] data, ref int offset)
    {
        while (true)
        {
            IsRead(data, offset, 1);
            byte block_size = data[offset];
            offset += 1;
            if (block_size == 0x00)
            {
                break;
            }
            IsRead(data, offset, block_size);
            offset += block_size;
        }
    }

    // プレーン・テキスト拡張ブロック
    static GIF_PlainTextExtensionBlock ReadPlainTextExtensionBlock(byte[] data, ref int offset)
    {
        // The fixed part must be exactly 12 bytes: four 16-bit grid fields plus four single-byte
        // cell and color fields. The text sub-blocks follow it.
        GIF_PlainTextExtensionBlock result = null;
        try
        {
            result = new GIF_PlainTextExtensionBlock();
            IsRead(data, offset, 1);
            byte block_size = data[offset];
            offset += 1;

            if (block_size != 0x0C)
            {
                throw new System.Exception("Wrong Plain Text Extension Block Size");
            }

            IsRead(data, offset, 2);
            result.text_grid_left_position = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.text_grid_top_position = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.text_grid_width = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 2);
            result.text_grid_height = BitConverter.ToInt16(data, offset);
            offset += 2;
            IsRead(data, offset, 1);
            result.character_cell_width = data[offset];
            offset += 1;
            IsRead(data, offset, 1);
            result.character_cell_height = data[offset];
            offset += 1;
            IsRead(data, offset, 1);
            result.text_foreground_color_index = data[offset];
            offset += 1;
            IsRead(data, offset, 1);
            result.text_background_color_index = data[offset];
            offset += 1;
            result.plain_text_data = new List<string>();

            while (true)
            {
                IsRead(data, offset, 1);
                byte blcok_size = data[offset];
                offset += 1;
                if (blcok_size == 0x00)
                {
                    break;
                }
                IsRead(data, offset, blcok_size);
                result.plain_text_data.Add(Encoding.ASCII.GetString(data, offset, blcok_size));
                offset += blcok_size;
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        return result;
    }

    /// <summary>
    /// Validates the 12-byte fixed part, jumps over it, then skips the text sub-blocks up to the
    /// zero terminator.
    /// </summary>
    static void SkipPlainTextExtensionBlock(byte[] data, ref int offset)
    {
        IsRead(data, offset, 1);
        byte block_size = data[offset];
        offset += 1;
        if (block_size != 0x0C)
        {
            throw new System.Exception("Wrong Plain Text Extension Block Size");
        }
        IsRead(data, offset, block_size);
        offset += block_size;

        while (true)
        {
            IsRead(data, offset, 1);
            byte blcok_size = data[offset];
            offset += 1;
            if (blcok_size == 0x00)
            {
                break;
            }
            IsRead(data, offset, blcok_size);
            offset += blcok_size;
        }
    }

    // アプリケーション拡張ブロック
    static GIF_ApplicationExtensionBlock ReadApplicationExtensionBlock(byte[] data, ref int offset)
    {
        // The fixed part must be 11 bytes: an 8-byte identifier and a 3-byte authentication code.
        // Each following data sub-block is copied into its own array.
        GIF_ApplicationExtensionBlock result = null;
        try
        {
            result = new GIF_ApplicationExtensionBlock();
            IsRead(data, offset, 1);
            byte block_size = data[offset];
            offset += 1;
            if (block_size != 0x0B)
            {
                throw new System.Exception("Wrong Application Extension Block Size");
            }
            IsRead(data, offset, 8);
            result.application_identifire = Encoding.ASCII.GetString(data, offset, 8);
            offset += 8;
            IsRead(data, offset, 3);
            result.application_authentication_code = Encoding.ASCII.GetString(data, offset, 3);
            offset += 3;
            result.application_data = new List<byte[]>();
            while (true)
            {
                IsRead(data, offset, 1);
                byte blcok_size = data[offset];
                offset += 1;
                if (blcok_size == 0x00)
                {
                    break;
                }
                IsRead(data, offset, blcok_size);
                byte[] b = new byte[blcok_size];
                Array.Copy(data, offset, b, 0, blcok_size);
                offset += blcok_size;
                result.application_data.Add(b);
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        return result;
    }

    /// <summary>
    /// Jumps over the 11-byte identifier and authentication code, then skips data sub-blocks until
    /// a zero length.
    /// </summary>
    static void SkipApplicationExtensionBlock(byte[] data, ref int offset)
    {
        IsRead(data, offset, 1);
        byte block_size = data[offset];
        offset += 1;
        if (block_size != 0x0B)
        {
            throw new System.Exception("Wrong Application Extension Block Size");
        }
        IsRead(data, offset, block_size);
        offset += block_size;

        while (true)
        {
            IsRead(data, offset, 1);
            byte blcok_size = data[offset];
            offset += 1;
            if (blcok_size == 0x00)
            {
                break;
            }
            IsRead(data, offset, blcok_size);
            offset += blcok_size;
        }
    }

    // Maps the n-th stored row of an interlaced image to its row in the final image.
    static int InterlacedRow(int row, int height)
    {
        // The four interlace passes store rows 0,8,16,..., then 4,12,..., then 2,6,10,..., then
        // 1,3,5,....
        int[] starts = { 0, 4, 2, 1 };
        int[] steps = { 8, 8, 4, 2 };
        for (int p = 0; p < 4; p++)
        {
            // Number of rows in this pass, computed as ceil((height - start) / step). Example: for
            // height 10 the passes hold 2, 1, 2 and 5 rows, so stored row 3 passes through pass 1
            // (3-2=1) and pass 2 (1-1=0) and lands on row 2 in pass 3.
            int count = (height - starts[p] + steps[p] - 1) / steps[p];
            if (row < count)
            {
                return starts[p] + row * steps[p];
            }
            row -= count;
        }
        // Reached only when row is at least the image height; what is returned is what remains
        // after all four pass counts have been subtracted.
        return row;
    }

    // make Texture
    static Texture2D GetTexture(byte[] pixel, Color32[] pallet, bool interlace_flag, int width, int height)
    {
        // Builds an RGBA32 texture without mipmaps in linear color space and writes one pixel per
        // index.
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false, true);
        for (int i = 0; i < pixel.Length; i++)
        {
            int row = i / width;
            if (interlace_flag)
            {
                row = InterlacedRow(row, height);
            }
            // Unity's texture origin is the bottom-left, so GIF rows, which run top-down, are
            // flipped. Example: for width 4 and height 3, i=0 lands at y=2 and i=5 lands at column
            // 1, y=1.
            result.SetPixel(i % width, height - row - 1, pallet[pixel[i]]);
        }
        // SetPixel changes only take effect on the texture after Apply uploads them.
        result.Apply();
        return result;
    }

    public static Texture2D Decode(byte[] gifBuffers)
    {
        try
        {
            int offset = 0;
            GIF_Header header = ReadHeader(gifBuffers, ref offset);
            Debug.Log(header);

            GIF_ImageBlock imageBlock = null;
            GIF_GraphicControlExtensionBlock graphicControlExtensionBlock = null;
            // Each pass consumes one introducer byte. 0x3B (trailer) stops with no image read,
            // 0x2C reads the image descriptor and stops, so only the first frame is decoded, and
            // 0x21 starts an extension whose label follows.
            while (true)
            {
                IsRead(gifBuffers, offset, 1);
                byte letter = gifBuffers[offset];
                offset += 1;

                if (letter == 0x3b)
                {
                    break;
                }
                else if (letter == 0x2c)
                {
                    imageBlock = ReadImageBlock(gifBuffers, ref offset);
                    Debug.Log(imageBlock);
                    break;
                }
                else if (letter == 0x21)
                {
                    IsRead(gifBuffers, offset, 1);
                    byte eletter = gifBuffers[offset];
                    offset += 1;
                    switch (eletter)
                    {
                        // A later graphic control block overwrites an earlier one, so the image
                        // uses the last one seen before it.
                        case 0xF9:
                            graphicControlExtensionBlock = ReadGraphicControlExtensionBlock(gifBuffers, ref offset);
                            Debug.Log(graphicControlExtensionBlock);
                            break;
                        case 0xFE:
                            SkipCommentExtensionBlock(gifBuffers, ref offset);
                            break;
                        case 0x01:
                            SkipPlainTextExtensionBlock(gifBuffers, ref offset);
                            break;
                        case 0xFF:
                            SkipApplicationExtensionBlock(gifBuffers, ref offset);
                            break;
                        default:
                            Debug.LogWarning(eletter.ToString("X2"));
                            break;
                    }
                }
                else
                {
                    // Any other introducer is logged as two hex digits, and only that single byte
                    // is consumed.
                    Debug.LogWarning(letter.ToString("X2"));
                }
            }

            // カラーテーブル
            Color32[] pallet = (imageBlock.local_color_table != null) ? imageBlock.local_color_table : header.global_color_table;

            // グラフィック制御拡張ブロックで透過色が指定されている場合
            if ((graphicControlExtensionBlock != null) && (graphicControlExtensionBlock.transparent_color_flag == 1))
            {
                // Zeroing alpha makes every pixel with this index fully transparent. The change is
                // written into the table array held by the header or the image block itself.
                pallet[graphicControlExtensionBlock.transparent_color_index] = new Color32(0, 0, 0, 0);
            }

            // 表示
            Texture2D result = GetTexture(imageBlock.image_data, pallet, (imageBlock.interlace_flag == 1), imageBlock.image_width, imageBlock.image_height);


            return result;
        }
        catch (System.Exception e)
        {
            // Every failure, including the IsRead bounds checks and format checks, ends here, so
            // callers receive null rather than an exception.
            Debug.LogError(e.ToString());
            return null;
        }
    }

    /// <summary>
    /// ToString lists every public instance field as "name : value", one per line, through
    /// reflection. This is what the Debug.Log calls in Decode print for each block.
    /// </summary>
    class GIF_Common
    {
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            System.Reflection.FieldInfo[] fieldInfos = GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append("\n");
                }
                sb.AppendFormat("{0} : {1}", fieldInfos[i].Name, fieldInfos[i].GetValue(this));
            }
            return sb.ToString();
        }
    }

    class GIF_Header : GIF_Common
    {
        public String signature;
        public String version;
        public Int16 logical_screen_width;
        public Int16 logical_screen_height;
        public byte size_of_global_color_table;
        public byte sort_flag_to_global_color_table;
        public byte color_resolution;
        public byte global_color_table_flag;
        public byte background_color_index;
        public byte pixel_aspect_ratio;
        /// <summary>
        /// Stays null when global_color_table_flag is 0.
        /// </summary>
        public Color32[] global_color_table;
    }

    class GIF_ImageBlock : GIF_Common
    {
        public Int16 image_left_position;
        public Int16 image_top_position;
        public Int16 image_width;
        public Int16 image_height;
        public byte size_of_local_color_table;
        public byte reserved;
        public byte sort_flag;
        public byte interlace_flag;
        public byte local_color_table_flag;
        /// <summary>
        /// Stays null unless local_color_table_flag is 1. Decode relies on that null to fall back
        /// to the global table.
        /// </summary>
        public Color32[] local_color_table;
        public byte lzw_minimum_code_size;
        public byte[] image_data;
    }

    class GIF_GraphicControlExtensionBlock : GIF_Common
    {
        public byte transparent_color_flag; // 透明色フラグ
        public byte user_input_flag;
        public byte disposal_method;
        public byte reserved;
        /// <summary>
        /// Frame delay, in hundredths of a second per the GIF format.
        /// </summary>
        public Int16 delay_time;
        public byte transparent_color_index;
    }

    class GIF_CommentExtensionBlock : GifDecoder.GIF_Common
    {
        public List<String> comment_data;
    }

    class GIF_PlainTextExtensionBlock : GifDecoder.GIF_Common
    {
        public Int16 text_grid_left_position;
        public Int16 text_grid_top_position;
        public Int16 text_grid_width;
        public Int16 text_grid_height;
        public byte character_cell_width;
        public byte character_cell_height;
        public byte text_foreground_color_index;
        public byte text_background_color_index;
        public List<String> plain_text_data;
    }

    class GIF_ApplicationExtensionBlock : GifDecoder.GIF_Common
    {
        public String application_identifire;
        public String application_authentication_code;
        public List<byte[]> application_data;
    }

}
