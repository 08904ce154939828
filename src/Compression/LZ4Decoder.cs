/*
 * Turns a sequence of LZ4 blocks, each preceded by a 7-byte LZ4Header, back into the original
 * bytes. Decode does this eagerly and DecompressionStream does it lazily. The stream reads one
 * header and the block it describes, decompresses that block into a fixed buffer and hands out
 * bytes from there. It loads the next block only when a Read asks for more than remains. Decode
 * instead walks all blocks in a loop and writes each decoded block straight to the output. Both
 * paths stop at the first header read that gets no bytes from the input.
 */
using System;
using System.IO;
using LZ4Sharp;

namespace Compression
{
        /// <summary>
        /// Decoder for LZ4 files
        /// </summary>
        public class LZ4Decoder
        {
                /// <summary>
                /// Read-only stream over a compressed input that it owns. Disposing it, even from
                /// the finalizer, also disposes that input.
                /// </summary>
                public class DecompressionStream : Stream
                {
                        /// <summary>
                        /// Index of the next decoded byte to hand out. It is set back to 0 whenever
                        /// a new block is decoded and by ClearDecompBuffer.
                        /// </summary>
                        int _decompBufferLastPos;
                        /// <summary>
                        /// Count of valid decoded bytes from the current block. The bytes from
                        /// _decompBufferLastPos up to this count are still unread.
                        /// </summary>
                        int _bytesInDecompBuffer;
                        Stream _input;
                        ILZ4Decompressor _decompressor;

                        /// <summary>
                        /// Reused for every header, so reading a block allocates nothing. It is
                        /// sized to the 7-byte header.
                        /// </summary>
                        byte[] _headerBuffer = new byte[LZ4Header.MaxHeaderSize];
                        /// <summary>
                        /// Reused header object that LZ4Header.ReadFromStream fills in place for
                        /// each block.
                        /// </summary>
                        LZ4Header _header = new LZ4Header();
                        /// <summary>
                        /// The size matches LZ4Header.MaxCompressSize, which bounds the input
                        /// chunks the encoder reads.
                        /// </summary>
                        byte[] _decompressionBuffer = new byte[64 * 1024 - 1];
                        /// <summary>
                        /// Holds the raw compressed bytes of the current block before decoding.
                        /// BlockLen comes from a 16-bit header field, so it is at most 65535, which
                        /// is this buffer's length.
                        /// </summary>
                        byte[] _compressionBuffer = new byte[64 * 1024 - 1];

                        public DecompressionStream(Stream input)
                        {
                                _input = input;
                                _decompressor = LZ4DecompressorFactory.CreateNew();
                        }

                        public override bool CanRead
                        {
                                get { return true; }
                        }

                        public override bool CanSeek
                        {
                                get { return _input.CanSeek; }
                        }

                        public override bool CanWrite
                        {
                                get { return false; }
                        }

                        /// <summary>
                        /// Headers describe only single blocks, so the total decoded length is not
                        /// known without decoding everything.
                        /// </summary>
                        public override long Length
                        {
                                get { throw new NotSupportedException(); }
                        }

                        /// <summary>
                        /// Reports and sets the position in the compressed input, not in the
                        /// decoded output. Setting it drops any buffered decoded bytes, so the next
                        /// Read starts by parsing a header at the new position.
                        /// </summary>
                        public override long Position
                        {
                                get
                                {
                                        return _input.Position;
                                }
                                set
                                {
                                        _input.Position = value;
                                        ClearDecompBuffer();
                                }
                        }

                        ~DecompressionStream()
                        {
                                Dispose(false);
                        }

                        /// <summary>
                        /// Offsets are in the compressed input. The target must be the start of a
                        /// block, since LZ4Header.Read throws when the bytes there do not begin
                        /// with the ZV tag.
                        /// </summary>
                        public override long Seek(long offset, SeekOrigin origin)
                        {
                                ClearDecompBuffer();
                                return _input.Seek(offset, origin);
                        }

                        public override void SetLength(long value)
                        {
                                throw new NotSupportedException();
                        }

                        public override void Write(byte[] buffer, int offset, int count)
                        {
                                throw new NotSupportedException();
                        }

                        public override void Flush()
                        {
                        }

                        /// <summary>
                        /// Fills buffer recursively. Each call serves what the current decoded
                        /// block holds and, if that is short, decodes the next block, then recurses
                        /// for the remainder until count reaches 0 or the input ends. Example:
                        /// count 100 with 30 bytes left copies those 30, decodes a 50-byte block
                        /// and copies all 50, then recurses for the last 20, which decodes another
                        /// block.
                        /// </summary>
                        public override int Read(byte[] buffer, int offset, int count)
                        {
                                // Also ends the recursion once the request has been filled.
                                if (count <= 0)
                                {
                                        return 0;
                                }

                                int readTotal = 0;
                                if (NeedDecompressMore(count))
                                {
                                        // Drains the rest of the old block first, because
                                        // Decompress overwrites the buffer.
                                        if (BytesLeftInBuffer() > 0)
                                        {
							readTotal = ConsumeFromDecompBuffer(buffer, offset, count);
								}

                                        _bytesInDecompBuffer = Decompress();
                                        // No further block, so this returns whatever was copied,
                                        // possibly 0, which stream callers read as end of data.
                                        if (_bytesInDecompBuffer == 0)
                                        {
                                                return readTotal;
                                        }
                                }
					
						// Copies into the part of buffer not yet filled, from the fresh block or,
						// when no decoding was needed, from the current one.
						readTotal += ConsumeFromDecompBuffer(buffer, offset + readTotal, count - readTotal);
					
                        	return readTotal + Read(buffer, offset + readTotal, count - readTotal);
                        }

                        protected override void Dispose(bool disposing)
                        {
                                base.Dispose(disposing);
                                _input.Dispose();
                        }

                        /// <summary>
                        /// Called before the input is repositioned, so decoded bytes from the old
                        /// position are not served at the new one.
                        /// </summary>
                        private void ClearDecompBuffer()
                        {
                                _decompBufferLastPos = 0;
                                _bytesInDecompBuffer = 0;
                        }

                        private int ConsumeFromDecompBuffer(byte[] outBuffer, int offset, int count)
                        {
                                // Copies no more than the caller asked for and no more than the
                                // block still holds.
                                var size = UnityEngine.Mathf.Min(BytesLeftInBuffer(), count);
                                System.Array.Copy(_decompressionBuffer, _decompBufferLastPos, outBuffer, offset, size);
                                _decompBufferLastPos += size;
                                return size;
                        }

                        private int BytesLeftInBuffer()
                        {
                                return _bytesInDecompBuffer - _decompBufferLastPos;
                        }

                        private bool NeedDecompressMore(int readCount)
                        {
                                return BytesLeftInBuffer() < readCount;
                        }

                        /// <summary>
                        /// Reads the next header and its block, decodes into _decompressionBuffer
                        /// and returns the decoded length. A result of 0 means the input had no
                        /// header bytes left, since LZ4Header.ReadFromStream then sets BlockLen to
                        /// 0.
                        /// </summary>
                        private int Decompress()
                        {
                                ReadHeader();

                                if (_header.BlockLen == 0)
                                {
                                        return 0;
                                }

                                _decompBufferLastPos = 0;
                                // Reads repeatedly until the whole block is in or the input ends,
                                // since a single Read may return fewer bytes than requested.
                                int red = 0;
                                while (red < _header.BlockLen)
                                {
                                        int n = _input.Read(_compressionBuffer, red, _header.BlockLen - red);
                                        if (n <= 0)
                                        {
                                                break;
                                        }
                                        red += n;
                                }

                                // If the input ended early, only the bytes actually read are
                                // passed to the decompressor; its return value is taken as the
                                // decoded byte count.
                                return _decompressor.Decompress(_compressionBuffer, 0, _decompressionBuffer, 0, red);
                        }

                        private void ReadHeader()
                        {
                                LZ4Header.ReadFromStream(_input, _headerBuffer, _header);
                        }
                }

                /// <summary>
                /// The caller disposes the returned stream, which in turn disposes input.
                /// </summary>
                public static Stream DecodeStream(Stream input)
                {
                        return new DecompressionStream(input);
                }

				/// <summary>
				/// Decodes the specified input.
				/// </summary>
				/// <param name="input">The input.</param>
				/// <param name="output">The output.</param>
                public static void Decode(Stream input, Stream output)
                {
                        ILZ4Decompressor decompressor = LZ4DecompressorFactory.CreateNew();
                        // Reused for every block; each block's decoded data is written out before
                        // the next one overwrites it.
                        byte[] outBuffer = new byte[2 * (64 * 1024 - 1)];

                        // Disposing this BinaryWriter at the end also closes output.
                        using (var outStrem = new BinaryWriter(output))
                        {
                                for (; ; )
                                {
                                        // read header
                                        var header = LZ4Header.ReadFromStream(input);

                                        // if header is null then we are done
                                        if (header == null)
                                        {
                                                break;
                                        }

                                        // A fresh array sized exactly to the block, because the
                                        // Decompress call below passes the array without a length.
                                        var inBuffer = new byte[header.BlockLen];

                                        int got = 0;
                                        while (got < header.BlockLen)
                                        {
                                                int n = input.Read(inBuffer, got, header.BlockLen - got);
                                                if (n <= 0)
                                                {
                                                        break;
                                                }
                                                got += n;
                                        }
                                        // outSize is taken as the number of decoded bytes in
                                        // outBuffer.
                                        var outSize = decompressor.Decompress(inBuffer, outBuffer);
                                        outStrem.Write(outBuffer, 0, outSize);
                                }
                        }
                }

				/// <summary>
				/// Decodes the specified input.
				/// </summary>
				/// <param name="input">The input.</param>
				public static byte[] Decode(Stream input)
				{
				    using (MemoryStream target = new MemoryStream()) 
					{
						// ToArray still works after Decode has closed target through its
						// BinaryWriter.
						Decode(input, target);
						return target.ToArray();
					}
				}
        }
}
