// Stand-in for the LZ4Sharp library that src/Compression calls: a thin adapter over the LZ4 block codec of
// the K4os.Compression.LZ4 package, with only the names and calls that the game uses.
using System.IO;
using K4os.Compression.LZ4;

namespace LZ4Sharp
{
	public interface ILZ4Compressor
	{
		int CalculateMaxCompressedLength(int uncompressedLength);
		int Compress(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset);
	}

	public interface ILZ4Decompressor
	{
		/// <summary>Decodes one block; returns the number of bytes written to the target.</summary>
		int Decompress(byte[] compressed, byte[] target);
		int Decompress(byte[] compressed, int compressedOffset, byte[] target, int targetOffset, int compressedLength);
	}

	public static class LZ4CompressorFactory
	{
		public static ILZ4Compressor CreateNew()
		{
			return new BlockCodec();
		}
	}

	public static class LZ4DecompressorFactory
	{
		public static ILZ4Decompressor CreateNew()
		{
			return new BlockCodec();
		}
	}

	class BlockCodec : ILZ4Compressor, ILZ4Decompressor
	{
		public int CalculateMaxCompressedLength(int uncompressedLength)
		{
			return LZ4Codec.MaximumOutputSize(uncompressedLength);
		}

		public int Compress(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset)
		{
			return LZ4Codec.Encode(source, sourceOffset, sourceLength, target, targetOffset, target.Length - targetOffset);
		}

		public int Decompress(byte[] compressed, byte[] target)
		{
			return Decompress(compressed, 0, target, 0, compressed.Length);
		}

		public int Decompress(byte[] compressed, int compressedOffset, byte[] target, int targetOffset, int compressedLength)
		{
			int size = LZ4Codec.Decode(compressed, compressedOffset, compressedLength, target, targetOffset, target.Length - targetOffset);
			if (size < 0)
			{
				throw new InvalidDataException("LZ4 block is corrupt");
			}
			return size;
		}
	}
}
