using System.IO;
using LZ4Sharp;

namespace Compression
{
	/// <summary>
    /// An encoder for LZ4 files
	/// </summary>
    public class LZ4Encoder
    {
		/// <summary>
		/// Performs the actual file compression
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">The output.</param>
	    public static void Compress(Stream input, Stream output)
	    {
		    // The input is cut into chunks of at most 65535 bytes, which is the largest length the
		    // 16-bit header fields can hold.
		    var inBuff = new byte[LZ4Header.MaxCompressSize];
		    // The writer is never disposed, so the output stream stays open for the caller.
		    var outWriter = new BinaryWriter(output);
	    	var compressor = LZ4CompressorFactory.CreateNew();
		    // Shrink the chunk until its worst-case compressed length also fits the 16-bit header.
		    var chunkSize = inBuff.Length;
		    while (chunkSize > 1 && compressor.CalculateMaxCompressedLength(chunkSize) > LZ4Header.MaxCompressSize)
		    {
			    chunkSize--;
		    }
		    
			for (;;)
		    {
			    var inSize = input.Read(inBuff, 0, chunkSize);
			    if (inSize == 0)
			    {
				    break;
			    }
			    
				// The buffer is sized to the worst-case compressed length, so incompressible input
				// still fits.
				var outBuff = new byte[compressor.CalculateMaxCompressedLength(inSize)];
			    
				int outSize = compressor.Compress(inBuff, 0, inSize, outBuff, 0);
			    
				// write header
			    LZ4Header.WriteToStream(inSize, outSize, outWriter);
			    // write data
			    outWriter.Write(outBuff, 0, outSize);
		    }
	    }
		
		/// <summary>
		/// Compress the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="output">The output.</param>
		public static void Compress(byte[] data, Stream output)
		{
		    using (MemoryStream input = new MemoryStream(data)) 
			{
		        Compress(input, output);
		    }
		}
	}
}
