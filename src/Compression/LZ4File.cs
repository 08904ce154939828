using System;
using System.IO;
using System.Linq;

namespace Compression
{
	/// <summary>
	/// Helper class for LZ4 file work 
	/// </summary>
	public static class LZ4File
	{
		/// <summary>
		/// Compresses the source file to target file
		/// </summary>
		/// <param name="sourceFile">The source file.</param>
		/// <param name="targetFile">The target file.</param>
		public static void Compress(string sourceFile, string targetFile)
		{
			// The whole file is held in memory.
			var inFileBytes = File.ReadAllBytes(sourceFile);
			
			MemoryStream outputStream = new MemoryStream();
			
			LZ4Encoder.Compress(inFileBytes, outputStream);
			
			outputStream.Flush();

			var outFileBytes = outputStream.ToArray();
			File.WriteAllBytes(targetFile, outFileBytes);
			
			// The packed bytes are decoded again and compared with the source, so a bad round trip
			// throws here.
			var decompressed = LZ4Decoder.Decode(new MemoryStream(outFileBytes));
			
			if (!inFileBytes.SequenceEqual(decompressed)) 
			{
				// The target file has already been written when this throws.
				throw new Exception("Packed and unpacked files doesn't match !!!");
			}
		}
	}
}
