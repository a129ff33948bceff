using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Telnedex.IO.StreamUtil
{
    /// <summary>
    /// A managed implementation of the System.IO.Stream abstract base class that wraps a COM IStream (System.Runtime.InteropServices.ComTypes.IStream), as IStream-aware native APIs such as OleLoadFromStream or CoReleaseMarshalData use it.
    /// </summary>
    public class StorageStream
        : System.IO.Stream, IDisposable
    {
        const int StatFlagNoName = 1;

        System.Runtime.InteropServices.ComTypes.IStream _stream;
        bool _isReadOnly;

        /// <summary>
        /// Initializes a new instance of the StorageStream class wrapping the specified stream.
        /// </summary>
        /// <param name="stream">Pointer to an IStream implementation managed externally via COM.</param>
        /// <param name="readOnly">If <code>true</code>, initializes a read-only stream; otherwise, initializes a read-write stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> is <code>null</code>.</exception>
        public StorageStream(System.Runtime.InteropServices.ComTypes.IStream stream, bool readOnly)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _isReadOnly = readOnly;
            _stream = stream;
        }

        /// <summary>
        /// Reads a byte from the stream.
        /// </summary>
        /// <returns>The next byte read from the stream, or <code>-1</code> if this is the end of the stream.</returns>
        public override int ReadByte()
        {
            ThrowIfDisposed();
            byte[] buffer = new byte[1];
            // Read returning 0 marks end of stream here, which maps to -1 per the Stream contract.
            if (Read(buffer, 0, 1) > 0)
            {
                return buffer[0];
            }

            return -1;
        }

        /// <summary>
        /// Writes a byte to the stream.
        /// </summary>
        /// <param name="value">The byte to write.</param>
        public override void WriteByte(byte value)
        {
            ThrowIfDisposed();
            byte[] buffer = {value};
            Write(buffer, 0, 1);
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports reading.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                // If this was a write-only stream, IStream doesn't provide a way to make that determination (yet).
                return (_stream != null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports seeking.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                // If this was a write-only stream, IStream doesn't provide a way to make that determination (yet).
                return (_stream !=null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports writing.
        /// </summary>
        public override bool CanWrite
        {
            get { return (_stream != null && !_isReadOnly); }
        }

        /// <summary>
        /// Reads a block of bytes from the stream and writes the data in a given buffer.
        /// </summary>
        /// <param name="buffer">When this method returns, contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the stream.</param>
        /// <param name="offset">The byte offset in buffer at which to begin reading.</param>
        /// <param name="count">The maximum number of bytes to read.</param>
        /// <returns>The total number of bytes read into the buffer. This may be less than the number of bytes requested even when the end of the stream has not been reached.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <code>null</code>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="offset"/> or <code>count</code> is negative.</exception>
        /// <exception cref="ArgumentException">The sum of <code>offset</code> and <code>count</code> is greater than the buffer length.</exception>
        public override int Read(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Offset must be greater than or equal to zero.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count must be greater than or equal to zero.");
            }

            if ((offset + count) > buffer.Length)
            {
                throw new ArgumentException("The sum of offset and count must be less than or equal to the size of the buffer.", "count");
            }


            // Read actual byte count from the caller-supplied marshalled pcbRead argument (note: 8 bytes A-OK for both 32- and 64-bit, since &pcbRead type is ULONG*).
            int countRead = 0;
            if (count > 0)
            {
                // pcbRead is a ULONG; 8 bytes are allocated and read as Int64. The upper 4 bytes
                // are never written by the callee, so they can hold garbage.
                IntPtr countReadPtr = Marshal.AllocCoTaskMem(8);
                try
                {
                    if (offset == 0)
                    {
                        // Callers that pass the same size for cb and buffer.Length can avoid a copy and pass buffer directly into Read
                        _stream.Read(buffer, count, countReadPtr);

                        // Extract countRead value from the first sizeof(ULONG) bytes of countReadPtr
                        countRead = (int)Marshal.ReadInt64(countReadPtr);
                    }
                    else
                    {
                        // If a non-zero offset has been passed, we can't neccessarily pass our incoming buffer (nor an else-allocated buffer of the same size down into Read and be done; we need to copy the read results (verb) into the caller's buffer.
                        byte[] tempBuffer = new byte[count];
                        // The COM Read always fills from index 0, so a non-zero caller offset
                        // needs a staging buffer and a copy.
                        _stream.Read(tempBuffer, count, countReadPtr);

                        // Extract countRead value from the first sizeof(ULONG) bytes of countReadPtr
                        countRead = (int)Marshal.ReadInt64(countReadPtr);

                        // Copy the contents of our buffer into the caller's offset
                        if (countRead > 0)
                        {
                            System.Array.Copy(tempBuffer, 0, buffer, offset, countRead);
                        }
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(countReadPtr);
                }
            }

            // Drop a hint to the caller as to how many bytes we wrote into the buffer in toto. Don't forget that IStream is lame and you should probably double check things by invoking the Position getter.
            return countRead;
        }

        /// <summary>
        /// Writes a block of bytes to the stream.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <code>null</code>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="offset"/> or count is negative.</exception>
        /// <exception cref="ArgumentException">The sum of <code>offset</code> and <code>count</code> is greater than the buffer length.</exception>
        /// <exception cref="InvalidOperationException">The stream was initialized as read-only.</exception>
        public override void Write(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();

            if (_isReadOnly)
            {
                throw new InvalidOperationException("The stream was initialized as read-only.");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Offset must be greater than or equal to zero.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count must be greater than or equal to zero.");
            }

            if ((offset + count) > buffer.Length)
            {
                throw new ArgumentException("The sum of offset and count must be less than or equal to the size of the buffer.", "count");
            }


            // Marshalled room for the pcbWritten argument (note: 8 bytes A-OK for both 32- and 64-bit, since &pcbWritten type is ULONG*).
            if (count > 0)
            {
                // The written count is not read back, so a partial write by the underlying IStream
                // is not reported to the caller.
                IntPtr countWrittenPtr = Marshal.AllocCoTaskMem(8);
                try
                {
                    if (offset == 0)
                    {
                        // Callers that pass the same size for cb and buffer.Length can avoid a copy and pass buffer directly into Write
                        _stream.Write(buffer, count, countWrittenPtr);
                    }
                    else
                    {
                        // If a non-zero offset has been passed, we can't neccessarily pass our incoming buffer down into Write; we need to copy the caller's bytes into a buffer of our own first.
                        byte[] tempBuffer = new byte[count];
                        System.Array.Copy(buffer, offset, tempBuffer, 0, count);
                        _stream.Write(tempBuffer, count, countWrittenPtr);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(countWrittenPtr);
                }
            }
        }

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        /// <value>The length of the stream in bytes.</value>
        public override long Length
        {
            get
            {
                ThrowIfDisposed();
                System.Runtime.InteropServices.ComTypes.STATSTG sstg;
                // STATFLAG_NONAME (1) stops Stat from allocating a name string, which would
                // otherwise have to be freed with CoTaskMemFree.
                _stream.Stat(out sstg, StatFlagNoName); // we really only care about cbSize but why not reduce # of bits wasted
                return sstg.cbSize;
            }
        }

        /// <summary>
        /// Gets or sets the current position within the stream.
        /// </summary>
        /// <value>The current position within the stream.</value>
        public override long Position
        {
            get
            {
                ThrowIfDisposed();
                // Seeking by 0 from the current position returns the position without moving.
                return Seek(0, System.IO.SeekOrigin.Current);
            }
            set
            {
                ThrowIfDisposed();
                Seek(value, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Sets the position within the current stream.
        /// </summary>
        /// <param name="offset">The offset relative to origin at which to begin seeking.</param>
        /// <param name="origin">A value of type SeekOrigin indicating the point from which the seeking offset is measured.</param>
        /// <returns>The new position of the stream.</returns>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            ThrowIfDisposed();

            IntPtr resultPtr = Marshal.AllocCoTaskMem(8);
            try
            {
                // SeekOrigin values 0, 1 and 2 line up with STREAM_SEEK_SET, CUR and END, so a
                // plain cast works.
                _stream.Seek(offset, (int)origin, resultPtr);
                return Marshal.ReadInt64(resultPtr);
            }
            finally
            {
                Marshal.FreeCoTaskMem(resultPtr);
            }
        }

        /// <summary>
        /// Sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        public override void SetLength(long value)
        {
            ThrowIfDisposed();
            _stream.SetSize(value);
        }

        /// <summary>
        /// Flushes this stream's buffers, writing any buffered data to the device.
        /// </summary>
        public override void Flush()
        {
            // 0 is STGC_DEFAULT. Flush does not check for disposal, so after Dispose this throws
            // NullReferenceException rather than ObjectDisposedException.
            _stream.Commit(0);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the StorageStream and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">If <code>true</code>, release both managed and unmanaged resources; if <code>false</code>, release only unmanaged resources. (This method may be invoked from your object's finalizer.)</param>
        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped; the COM object is not released here, so its lifetime
            // stays with the code that created it.
            _stream = null; //GC will release any outstanding references.
            base.Dispose(disposing);
        }

        void ThrowIfDisposed()
        {
            if (_stream == null)
            {
                throw new System.ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// Releases all resources used by this StorageStream.
        /// </summary>
        public void DoDispose()
        {
            // Stream.Dispose() runs Close, which calls Dispose(true) above.
            base.Dispose();
        }
    }
}
