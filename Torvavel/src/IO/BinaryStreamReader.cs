/*
 * Reads bytes and little- or big-endian integers from a stream through a wrapped BinaryReader.
 * Every multi-byte read first takes exactly the needed bytes through ReadBytes, which throws
 * EndOfStreamException on a short read. It then reverses them when Big is requested and decodes
 * them with BitConverter. Disposing the reader disposes the BinaryReader and, with it, the stream
 * passed to the constructor.
 */
using System;
using System.IO;
using System.Linq;
using Torvavel.Conversion;
using Torvavel.Extensions;

namespace Torvavel.IO
{
    public sealed class BinaryStreamReader : IDisposable
    {
        readonly BinaryReader _reader;

        bool _disposed = false;

        public BinaryStreamReader(Stream stream)
        {
            _reader = new BinaryReader(stream);
        }

        public long AvailableBytes
        {
            get
            {
                // Uses Length and Position, so the stream must support seeking; otherwise it
                // throws NotSupportedException.
                return _reader.BaseStream.Length - _reader.BaseStream.Position;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~BinaryStreamReader()
        {
            // Passes false so the finalizer never touches _reader, which may already have been
            // finalized.
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _reader.Dispose();
                }
            }
            // Set on every call, so repeated Dispose calls dispose the reader only once.
            _disposed = true;
        }

        public byte ReadByte()
        {
            return _reader.ReadByte();
        }

        public byte[] ReadBytes(int count)
        {
            // When fewer bytes remain, the ones read here stay consumed even though the check
            // below throws.
            var data = _reader.ReadBytes(count);
            if (data.Length != count)
            {
                throw new EndOfStreamException();
            }
            return data;
        }

        public uint ReadUInt32(Endian endian = Endian.Little)
        {
            var bytes = ReadBytes(4);
            if(endian == Endian.Big)
            {
                bytes = bytes.Reverse().ToArray();
            }
            return BitConverter.ToUInt32(bytes, 0);
        }

        public int ReadInt32(Endian endian = Endian.Little)
        {
            var bytes = ReadBytes(4);
            if (endian == Endian.Big)
            {
                bytes = bytes.Reverse().ToArray();
            }
            return BitConverter.ToInt32(bytes, 0);
        }
        
        public ushort ReadUInt16(Endian endian = Endian.Little)
        {
            var bytes = ReadBytes(2);
            if (endian == Endian.Big)
            {
                bytes = bytes.Reverse().ToArray();
            }
            return BitConverter.ToUInt16(bytes, 0);
        }

        public uint ReadUInt24(Endian endian = Endian.Little)
        {
            var bytes = ReadBytes(3);
            // Byte order is left to ToUint24, which places the three bytes in a four-byte buffer
            // with a zero high byte.
            return EndianBitConverter.ToUint24(bytes, 0, endian);
        }

        public ulong ReadUInt64(Endian endian = Endian.Little)
        {
            var bytes = ReadBytes(8);
            if (endian == Endian.Big)
            {
                bytes = bytes.Reverse().ToArray();
            }
            return BitConverter.ToUInt64(bytes, 0);
        }

        public int ReadInt16(Endian endian = Endian.Little)
        {
            var bytes = ReadBytes(2);
            if (endian == Endian.Big)
            {
                bytes = bytes.Reverse().ToArray();
            }
            // The short is widened with its sign, so bytes FF FF give -1.
            return BitConverter.ToInt16(bytes, 0);
        }
    }
}
