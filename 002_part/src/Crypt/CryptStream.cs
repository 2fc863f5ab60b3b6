/*
 * Wraps another stream and works in one direction only. It keeps a single key-stream state, so
 * byte n of the data is always XORed with the nth key byte, however the calls split the data.
 * Seeking, length and position are refused, because the key stream only moves forward.
 */
using System;
using System.IO;

namespace Crypt
{
    /// <summary>
    /// The config files' encoding: every byte XORed with a key stream (xorshift32 seeded by the key).
    /// Crypt writes to the inner stream, Decrypt reads from it; the same key gives back the bytes.
    /// </summary>
    public class CryptStream : Stream
    {
        private readonly Stream inner;
        private readonly CryptMode mode;
        /// <summary>
        /// Never zero. The xorshift steps keep a nonzero state nonzero, while a zero state would
        /// stay zero and give only zero key bytes.
        /// </summary>
        private uint state;

        public CryptStream(Stream inner, CryptMode mode, uint key)
        {
            this.inner = inner;
            this.mode = mode;
            // A key of 0 is replaced by 1, so keys 0 and 1 give the same stream.
            state = key == 0 ? 1u : key;
        }

        public override bool CanRead
        {
            get { return mode == CryptMode.Decrypt; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return mode == CryptMode.Crypt; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        private byte NextKeyByte()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            // Only the low eight bits of the new state are used.
            return (byte)state;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = inner.Read(buffer, offset, count);
            // Only the bytes actually read are decoded, so a short read does not use up key bytes
            // meant for later data.
            for (var i = offset; i < offset + read; i++)
            {
                buffer[i] ^= NextKeyByte();
            }
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Encodes into a copy, so the caller's buffer stays unchanged.
            var crypted = new byte[count];
            for (var i = 0; i < count; i++)
            {
                crypted[i] = (byte)(buffer[offset + i] ^ NextKeyByte());
            }
            inner.Write(crypted, 0, count);
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
