/*
 * Tests that LZ4Encoder.Compress output comes back byte for byte through LZ4Decoder.Decode, which
 * returns the whole result, and through LZ4Decoder.DecodeStream, which is read piece by piece with
 * ReadToEnd. The inputs are runs of repeated bytes that span several MaxCompressSize chunks,
 * random bytes that don't compress, and a source that gives short reads. Further tests cover a
 * file packed by LZ4File and a packed buffer whose second block tag is damaged.
 */
using System;
using System.IO;
using Compression;
using Xunit;

namespace Game.Tests
{
	public class CompressionTests
	{
		static byte[] SampleData(int size)
		{
			// The fixed seed gives the same noise on every run, so a failing case can be
			// reproduced.
			var random = new Random(7);
			var data = new byte[size];
			// For example, i = 100 gives 100 % 97 = 3, which is below 60, so the byte is 100 / 97
			// = 1, while i = 70 falls in the noisy tail and gets a random byte.
			for (int i = 0; i < size; i++)
			{
				// Runs of repeated bytes with some noise, so the blocks really compress.
				data[i] = (byte)(i % 97 < 60 ? i / 97 : random.Next(256));
			}
			return data;
		}

		/// <summary>Reads a decoding stream to its end by plain reads (it has no length).</summary>
		static byte[] ReadToEnd(Stream stream)
		{
			var result = new MemoryStream();
			var buffer = new byte[5000];
			int read;
			// Only `read` bytes are copied, because a read may return fewer than asked; a return
			// of 0 marks the end of the decoded data.
			while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				result.Write(buffer, 0, read);
			}
			return result.ToArray();
		}

		[Fact]
		public void BufferRoundTripOverSeveralBlocksThroughBothDecoders()
		{
			// Three full chunks plus 1234 bytes, so the data crosses chunk boundaries and ends on
			// a partial chunk.
			byte[] data = SampleData(3 * LZ4Header.MaxCompressSize + 1234);
			var packed = new MemoryStream();
			LZ4Encoder.Compress(data, packed);
			byte[] packedBytes = packed.ToArray();

			Assert.True(LZ4Header.StartsWithZV(packedBytes, 0));
			Assert.True(packedBytes.Length < data.Length);
			Assert.Equal(data, LZ4Decoder.Decode(new MemoryStream(packedBytes)));

			// A fresh MemoryStream is needed because the first one has already been read to its
			// end.
			Assert.Equal(data, ReadToEnd(LZ4Decoder.DecodeStream(new MemoryStream(packedBytes))));
		}

		[Fact]
		public void IncompressibleDataStillRoundTrips()
		{
			// Random bytes don't compress: a full chunk packs to more than a 16-bit block length holds.
			var data = new byte[3 * LZ4Header.MaxCompressSize];
			new Random(7).NextBytes(data);
			var packed = new MemoryStream();
			LZ4Encoder.Compress(data, packed);

			Assert.Equal(data, LZ4Decoder.Decode(new MemoryStream(packed.ToArray())));
		}

		/// <summary>Gives at most half of each request, as a network stream may.</summary>
		class TricklingStream : MemoryStream
		{
			public TricklingStream(byte[] bytes) : base(bytes) { }

			public override int Read(byte[] buffer, int offset, int count)
			{
				// Rounding up means a request of 1 still gets 1 byte rather than 0, which a caller
				// would take as end of stream; a request of 5000 gets 2500.
				return base.Read(buffer, offset, (count + 1) / 2);
			}
		}

		[Fact]
		public void BothDecodersReadAStreamThatGivesShortReads()
		{
			byte[] data = SampleData(2 * LZ4Header.MaxCompressSize + 1234);
			var packed = new MemoryStream();
			LZ4Encoder.Compress(data, packed);

			Assert.Equal(data, LZ4Decoder.Decode(new TricklingStream(packed.ToArray())));
			Assert.Equal(data, ReadToEnd(LZ4Decoder.DecodeStream(new TricklingStream(packed.ToArray()))));
		}

		[Fact]
		public void FileIsCompressedAndChecked()
		{
			// The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder.
			string folder = Path.Combine(Path.GetTempPath(), "lz4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string source = Path.Combine(folder, "source.bin");
				string target = Path.Combine(folder, "target.lz4");
				File.WriteAllBytes(source, SampleData(100000));

				LZ4File.Compress(source, target);

				Assert.Equal(File.ReadAllBytes(source), LZ4Decoder.Decode(File.OpenRead(target)));
			}
			finally
			{
				// The recursive delete runs in finally, so the temporary files go even when an
				// assertion fails.
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void StreamDecoderRejectsDamagedBlockHeader()
		{
			var packed = new MemoryStream();
			LZ4Encoder.Compress(SampleData(2 * LZ4Header.MaxCompressSize), packed);
			byte[] bytes = packed.ToArray();
			// The first block's header gives its length, so MaxHeaderSize plus BlockLen is the
			// offset of the second block's tag.
			var header = new LZ4Header();
			header.Read(bytes, 0);
			// The second block's tag is damaged.
			bytes[LZ4Header.MaxHeaderSize + header.BlockLen] = (byte)'X';

			// The decoding stream is created outside Assert.Throws, so the error must come from
			// reading, not from creating it.
			var stream = LZ4Decoder.DecodeStream(new MemoryStream(bytes));
			var error = Assert.Throws<Exception>(() => ReadToEnd(stream));
			Assert.Equal("Incorrect block header", error.Message);
		}
	}
}
