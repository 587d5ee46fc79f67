/*
 * Exposes a forward-only Stream whose bytes are stored in memcached as a series of chunks, each
 * under a key built from the base key and a chunk index. Writes collect in one buffer and DoWrite
 * stores it as a chunk. Reads use DoRead to fetch whole chunks and hand callers bytes from that
 * buffer. Both directions share buffer, chunkIndex, chunkCount and length, and chunkIndex only
 * moves forward. Data written by one instance is read back by another built with the same key and
 * the ChunkCount the writer ended with, because nothing else records how many chunks exist.
 * Disposing stores any partial last chunk.
 */
using System;
using System.IO;

namespace Galbenia.Web.Script.Internal
{
    #region - MemcachedStream -
    /// <summary>
    /// 基于 memcached 的流对象
    /// </summary>
    internal sealed class MemcachedStream : Stream
    {
        /// <summary>
        /// Rejects a null or empty key because every chunk key is built from it. chunkCount starts
        /// at 0, which suits writing: reading through this constructor yields nothing, since DoRead
        /// stops once chunkIndex reaches chunkCount.
        /// </summary>
        public MemcachedStream(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            this.key = key;
            memcached = MemcachedClient.SharedMemcached;
        }
        /// <summary>
        /// Reading constructor: chunkCount tells DoRead how many chunks exist and which one is the
        /// last, the only chunk allowed to be shorter than bufferSize.
        /// </summary>
        public MemcachedStream(string key, int chunkCount)
            : this(key)
        {
            this.chunkCount = chunkCount;
        }

        /// <summary>
        /// Size in bytes of every stored chunk except possibly the last.
        /// </summary>
        private const int cDefaultChunkSize = 1009384;

        /// <summary>
        /// Writer and reader must agree on this size, because DoRead rejects any chunk other than
        /// the last whose length differs from it.
        /// </summary>
        private int bufferSize = cDefaultChunkSize;
        private string key;
        private Enyim.Caching.MemcachedClient memcached;
        private byte[] buffer;

        /// <summary>
        /// While writing, this counts the chunks stored so far. While reading, it is the expected
        /// total.
        /// </summary>
        private int chunkCount;
        /// <summary>
        /// Index of the next chunk to store or fetch. GetChunkKey combines it with key.
        /// </summary>
        private int chunkIndex;
        /// <summary>
        /// Bytes moved so far in either direction. It is a running count, not a total known in
        /// advance.
        /// </summary>
        private long length;

        /// <summary>
        /// Buffered bytes not yet stored. 0 means nothing is pending.
        /// </summary>
        private int writePos;
        /// <summary>
        /// readLen is the number of valid bytes in the last fetched chunk. readPos is how many of
        /// them are already handed out. When the two are equal, a new chunk is needed.
        /// </summary>
        private int readLen;
        private int readPos;

        /// <summary>
        /// After writing and disposing (or flushing), pass this to the two-argument constructor to
        /// read the data back.
        /// </summary>
        public int ChunkCount
        {
            get { return chunkCount; }
        }

        /// <summary>
        /// Stores pending bytes only on an explicit dispose. The finally drops the buffer and runs
        /// base disposal even if that final store throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    Flush();
            }
            finally
            {
                buffer = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Each flush closes a chunk, so call it only when writing is finished: DoRead accepts a
        /// chunk shorter than bufferSize only as the last one.
        /// </summary>
        public override void Flush()
        {
            if (writePos > 0)
                FlushWrite();
        }

        /// <summary>
        /// Resetting writePos makes the next chunk start at buffer offset 0.
        /// </summary>
        private void FlushWrite()
        {
            DoWrite();
            writePos = 0;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Fills the pending buffer first and stores it once it is full. Then a remainder of
        /// bufferSize or more goes to DoWriteMulti, and a smaller one waits at the start of the
        /// buffer. Example with bufferSize 10, writePos 7 and count 15: 3 bytes fill the buffer,
        /// which is stored. DoWriteMulti then stores one chunk of 10 and the last 2 bytes are
        /// buffered.
        /// </summary>
        public override void Write(byte[] array, int offset, int count)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if ((array.Length - offset) < count)
                throw new ArgumentException("Invalid offset or count");

            // The buffer is allocated lazily, so an instance that is never used holds no
            // chunk-sized array.
            if (buffer == null)
                buffer = new byte[bufferSize];

            if (writePos > 0)
            {
                // write data to buffer
                int cnt = bufferSize - writePos;
                // A previous call may have left the buffer exactly full (writePos equal to
                // bufferSize). Then cnt is 0 and that chunk is stored before any new bytes are
                // taken.
                if (cnt > 0)
                {
                    if (cnt > count)
                        cnt = count;

                    Array.Copy(array, offset, buffer, writePos, cnt);

                    writePos += cnt;
                    // Returning here can leave a full buffer pending. The next Write or Flush
                    // stores it.
                    if (count == cnt)
                        return;

                    offset += cnt;
                    count -= cnt;
                }

                DoWrite();
                writePos = 0;
            }

            if (count >= bufferSize)
            {
                DoWriteMulti(array, offset, count);
            }
            else
            {
                // A zero-length remainder leaves writePos at 0, so nothing counts as pending.
                if (count != 0)
                {
                    Array.Copy(array, offset, buffer, 0, count);
                    writePos = count;
                }
            }
        }

        /// <summary>
        /// Stores count / bufferSize full chunks one after another through the shared buffer, then
        /// passes the tail, which is shorter than bufferSize, back to Write to be buffered. For
        /// example, count 25 with bufferSize 10 stores two chunks and buffers 5 bytes.
        /// </summary>
        private void DoWriteMulti(byte[] array, int offset, int count)
        {
            int end = offset + count;
            int i = count / bufferSize;
            for (int j = 0; j < i; j++)
            {
                Array.Copy(array, offset, buffer, 0, bufferSize);
                writePos = bufferSize;
                DoWrite();
                offset += bufferSize;
            }

            // With writePos at 0, the recursive Write takes the empty-buffer path and, since the
            // tail is under bufferSize, cannot come back here.
            writePos = 0;
            if (offset < end)
            {
                Write(array, offset, end - offset);
            }
        }

        /// <summary>
        /// Serves bytes from the current chunk. When that chunk is used up, a request of bufferSize
        /// or more goes to DoReadMulti, and a smaller one fetches the next chunk first. If the
        /// buffered bytes fall short of count, exactly one more chunk is fetched to top up. A call
        /// can therefore return fewer bytes than asked before the end. 0 means every chunk has been
        /// read.
        /// </summary>
        public override int Read(byte[] array, int offset, int count)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if ((array.Length - offset) < count)
                throw new ArgumentException("Invalid offset or count");


            if (buffer == null)
                buffer = new byte[bufferSize];

            // num starts as the number of unread bytes left in the current chunk.
            int num = readLen - readPos;
            if (num == 0)
            {
                if (count >= bufferSize)
                {
                    num = DoReadMulti(array, offset, count);
                    return num;
                }

                num = DoRead();
                // DoRead returns 0 only after all chunkCount chunks have been fetched.
                if (num == 0)
                    return 0;

                readPos = 0;
                readLen = num;
            }

            if (num > count)
                num = count;
            Array.Copy(buffer, readPos, array, offset, num);
            readPos += num;

            if (num < count)
            {
                int cnt = DoRead();
                // The fresh chunk replaces the buffer, so readLen and readPos now describe it.
                // Bytes not copied this time wait for the next call.
                readLen = cnt;

                int remain = Math.Min(count - num, cnt);
                Array.Copy(buffer, 0, array, offset + num, remain);

                num += remain;
                readPos = remain;
            }

            return num;
        }

        /// <summary>
        /// Copies count / bufferSize chunks straight into the caller's array, then clears the read
        /// state and reads the tail through Read. For example, count 25 with bufferSize 10 copies
        /// two chunks (20 bytes), then Read fetches a third chunk, returns 5 bytes of it and keeps
        /// the other 5 buffered. Once chunks run out, DoRead returns 0 and those rounds copy
        /// nothing.
        /// </summary>
        private int DoReadMulti(byte[] array, int offset, int count)
        {
            int ret = 0;
            int end = offset + count;

            int n = count / bufferSize;
            for (int i = 0; i < n; i++)
            {
                int cnt = DoRead();
                Array.Copy(buffer, 0, array, offset, cnt);

                offset += cnt;
                ret += cnt;
            }

            readPos = 0;
            readLen = 0;
            if (offset < end)
            {
                ret += Read(array, offset, end - offset);
            }

            return ret;
        }

        /// <summary>
        /// Stores the first writePos bytes of the buffer under the key for chunkIndex, with a
        /// 12-hour expiry. Set mode replaces any entry already under that key. A full buffer is
        /// stored whole and a partial one as a segment. A false result throws MemcachedIOException
        /// naming the chunk key. Counters advance only after a successful store, and the caller
        /// resets writePos.
        /// </summary>
        private void DoWrite()
        {
            string chunkKey = GetChunkKey();

            TimeSpan expiresAt = new TimeSpan(12, 0, 0);
            bool r;
            if (writePos == bufferSize)
                r = memcached.Store(Enyim.Caching.Memcached.StoreMode.Set, chunkKey, buffer, expiresAt);
            else
                r = memcached.Store(Enyim.Caching.Memcached.StoreMode.Set, chunkKey, buffer, 0, writePos, expiresAt);
            if (!r)
                throw new MemcachedIOException(string.Format("写“{0}”失败", chunkKey));

            chunkCount++;
            chunkIndex++;
            length += writePos;
        }

        private string GetChunkKey()
        {
            return MemcachedClient.GetChunkKey(key, chunkIndex);
        }

        /// <summary>
        /// Fetches the chunk for chunkIndex and makes the returned array the new buffer. A missing
        /// entry throws, and so does a chunk other than the last whose length is not bufferSize.
        /// Returns 0 once chunkIndex reaches chunkCount.
        /// </summary>
        private int DoRead()
        {
            if (chunkIndex >= chunkCount)
                return 0;

            string chunkKey = GetChunkKey();
            buffer = (byte[])memcached.Get(chunkKey);
            if (buffer == null)
                throw new MemcachedIOException(string.Format("读取“{0}”返回空", chunkKey));

            if (chunkIndex != (chunkCount - 1) && buffer.Length != bufferSize)
                throw new MemcachedIOException(string.Format("读取“{0}”返回的字节数 {1} 不对", chunkKey, buffer.Length));

            chunkIndex++;
            length += buffer.Length;

            return buffer.Length;
        }

        /// <summary>
        /// Grows as chunks are stored or fetched, so while reading it reports bytes fetched so far,
        /// not the full stored size.
        /// </summary>
        public override long Length
        {
            get { return length; }
        }

        /// <summary>
        /// The stream is sequential only; CanSeek reports false.
        /// </summary>
        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
    #endregion

    #region - MemcachedIOException -
    /// <summary>
    /// Thrown by MemcachedStream when a chunk store fails, a chunk is missing, or a fetched chunk
    /// has the wrong length.
    /// </summary>
    internal sealed class MemcachedIOException : Exception
    {
        public MemcachedIOException()
        {
        }
        public MemcachedIOException(string message)
            : base(message)
        {
        }
        public MemcachedIOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
    #endregion
}
