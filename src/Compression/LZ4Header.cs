using System;
using System.IO;
using System.Text;

namespace Compression
{
	/// <summary>
	/// A class that represents LZ4 archive header
	/// </summary>
	public class LZ4Header
	{
        /// <summary>
        /// This is the largest value a 16-bit length field can hold, 65535.
        /// </summary>
        public static int MaxCompressSize = 64 * 1024 - 1;
	    /// <summary>
	    /// The header is 7 bytes: 'Z', 'V', a type byte, the 16-bit block length and the 16-bit
	    /// uncompressed size, both big-endian.
	    /// </summary>
	    public static int MaxHeaderSize = 7;
		/// <summary>
		/// Gets the type of packed data.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public int Type { get; private set; }
		/// <summary>
		/// Gets the size of the block.
		/// </summary>
		/// <value>
		/// The size of the block.
		/// </value>
		public int BlockLen { get; private set; }
		/// <summary>
		/// Gets the uncompressed size.
		/// </summary>
		/// <value>
		/// The size of the uncompressed.
		/// </value>
		public int UncompressedSize { get; private set; }

		/// <summary>
		/// Reads the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="offset">The offset.</param>
		/// <exception cref="System.Exception">Block header has 0 size.</exception>
		/// <exception cref="System.Exception">Incorrect block header</exception>
        public void Read(byte[] data, int offset)
		{
            // Only an empty array is rejected here; a short array fails later with an index error.
            if (data.Length == 0)
			{
                throw new Exception("Block header has 0 size.");
			}

            // The check at offset has to pass before Parse reads bytes offset+2 through offset+6.
            if (!StartsWithZV(data, offset))
			{
                throw new Exception("Incorrect block header");
			}

		    Parse(data, offset);
		}

		/// <summary>
		/// Tries to read from the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="offset">The offset.</param>
		/// <returns></returns>
        public bool TryRead(byte[] data, int offset)
        {
            // When the tag does not match, the properties keep their defaults of 0.
            if (!StartsWithZV(data, offset))
            {
                return false;
            }
            Parse(data, offset);
            return true;
        }

	    void Parse(byte[] data, int offset) {
		    // 0x0102 in bytes 3 and 4 gives a BlockLen of 258.
		    Type = data[offset + 2];
		    BlockLen = uint16(data, offset + 3);
		    UncompressedSize = uint16(data, offset + 5);
	    }

	    /// <summary>
		/// Checks that packed data starts with ZV tag
		/// </summary>
		/// <param name="data">The data.</param>
	    /// <param name="offset">The offset.</param>
		/// <returns></returns>
            public static bool StartsWithZV(byte[] data, int offset)
            {
                // The length check only ensures two bytes exist; it does not take offset into
                // account.
                if (data.Length >= 2 && data[offset] == (byte)'Z' && data[offset + 1] == (byte)'V')
                {
                    return true;
                }
                return false;
            }

		/// <summary>
		/// Creates test archive header
		/// </summary>
		/// <param name="uncompressedSize">Size of the uncompressed.</param>
		/// <param name="chunkSize">Size of the block.</param>
		/// <returns></returns>
		static byte[] Create(long uncompressedSize, long chunkSize)
		{
            using (var ms = new MemoryStream())
			{
                // ASCII encoding makes each char written below take exactly one byte.
                var writer = new BinaryWriter(ms, Encoding.ASCII);

                // magic header
                writer.Write('Z');
                writer.Write('V');

                // compression type
                writer.Write((byte) 0x01);

                // chunk size
                var chunkSizeBytes = BitConverter.GetBytes((ushort)chunkSize);
                // BitConverter writes in machine byte order, which is little-endian on usual
                // platforms; reversing it gives the big-endian order that uint16 reads. Sizes
                // above 65535 are truncated by the ushort cast.
                Array.Reverse(chunkSizeBytes);
                writer.Write(chunkSizeBytes);

                // uncompressed size
                var uncompressedSizeBytes = BitConverter.GetBytes((ushort)uncompressedSize);
                Array.Reverse(uncompressedSizeBytes);
                writer.Write(uncompressedSizeBytes);

                writer.Flush();

                ms.Seek(0, SeekOrigin.Begin);
				
                return ms.ToArray();
            }
		}
        
		/// <summary>
		/// Reads the Header from Stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="buffer">The buffer.</param>
		/// <param name="header">The header.</param>
		/// <returns></returns>
        public static LZ4Header ReadFromStream(Stream stream, byte[] buffer, LZ4Header header)
        {
            // Reads until the 7 bytes are in or the input ends, since a single Read may return
            // fewer bytes than requested. A header cut short by the end of input still gets parsed.
            int red = 0, n;
            while (red < MaxHeaderSize && (n = stream.Read(buffer, red, MaxHeaderSize - red)) > 0)
            {
                red += n;
            }
            if (red <= 0)
            {
                // At end of input this returns a header with BlockLen 0 and Type -1 instead of
                // null, and the streaming decoder treats that as done.
                header.BlockLen = header.UncompressedSize = 0;
                header.Type = -1;

                return header;
            }

            // Read throws on a missing ZV tag, so a corrupt stream fails here.
            header.Read(buffer, 0);

            return header;
        }

		/// <summary>
		/// Reads the Header from stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns></returns>
		public static LZ4Header ReadFromStream(Stream stream)
		{
            var buffer = new byte[MaxHeaderSize];
			
            int red = 0, n;
            while (red < MaxHeaderSize && (n = stream.Read(buffer, red, MaxHeaderSize - red)) > 0)
            {
                red += n;
            }
            if (red <= 0)
			{
                // Null tells Decode that the input is finished.
                return null;
			}

		    var header = new LZ4Header();
		    // The TryRead result is ignored; a bad tag yields a header with BlockLen 0, and that
		    // block decodes as nothing.
		    header.TryRead(buffer, 0);

		    return header;
		}

		/// <summary>
		/// Writes the header to stream with specified input size and output size.
		/// </summary>
		/// <param name="uncompressedSize">Size of the uncompressed.</param>
		/// <param name="chunkSize">Size of the block.</param>
		/// <param name="writer">The writer.</param>
	    public static void WriteToStream(long uncompressedSize, long chunkSize, BinaryWriter writer)
		{
			var header = Create(uncompressedSize, chunkSize);
			writer.Write(header, 0, header.Length);
		}

	    /// <summary>
	    /// Reads a big-endian unsigned 16-bit value in the range 0 to 65535.
	    /// </summary>
	    int uint16(byte[] data, int offset) {
	        return ((data[offset] & 0xff) << 8) + (data[offset + 1] & 0xff);
	    }
	}
}
