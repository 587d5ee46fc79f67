/*
 * Stores a byte array in memcached as numbered chunks of at most chunkSize bytes. Each chunk is
 * keyed as key + "_" + index, and the chunk count is stored under the plain key. Write stores only
 * the chunks, so the caller must call WriteChunkCount afterwards. A reader calls ReadChunkCount
 * and then Read with that count. A failed write or read removes the count key and the chunks
 * involved, so a partial entry is not left behind. All instances share one lazily created Enyim
 * client.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.ORM;
using Enyim.Caching.Memcached;
using Galbenia.Logging;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// 基于Memcached的分块缓存存取
    /// </summary>
    internal sealed class MemcachedClient
    {
        /// <summary>
        /// The maximum number of bytes in one chunk. Every chunk except the last must be exactly
        /// this size.
        /// </summary>
        private const int chunkSize = 1009384;
        private bool isDebugging;
        /// <summary>
        /// 该key保存chunkCount
        /// </summary>
        private string key;
        private Enyim.Caching.MemcachedClient memcached;
        /// <summary>
        /// One client is shared by all instances and created on first use under sharedLock, so
        /// concurrent first calls create it only once.
        /// </summary>
        private static Enyim.Caching.MemcachedClient sharedMemcached;
        private static readonly object sharedLock = new object();
        public MemcachedClient(string key, bool isDebugging)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            this.key = key;
            this.isDebugging = isDebugging;
            memcached = SharedMemcached;
        }
        /// <summary>
        /// 共享的memcached实例，首次使用时创建
        /// </summary>
        internal static Enyim.Caching.MemcachedClient SharedMemcached
        {
            get
            {
                lock (sharedLock)
                {
                    if (sharedMemcached == null)
                    {
                        sharedMemcached = CreateMemcached();
                    }
                    return sharedMemcached;
                }
            }
        }
        /// <summary>
        /// 创建memcached实例
        /// </summary>
        internal static Enyim.Caching.MemcachedClient CreateMemcached()
        {
            // Builds the client from the application configuration section named "memcached".
            return new Enyim.Caching.MemcachedClient("memcached");
        }
        #region 写操作
        /// <summary>
        /// count可能为0。
        /// </summary>
        public bool Write(byte[] array, int offset, int count)
        {
            // On failure chunkIndex still points at the chunk that failed, so deleting chunkIndex
            // + 1 chunks covers every chunk written plus the failed one. The count key is removed
            // as well. A count of 0 stores nothing and returns true.
            int chunkIndex = 0;
            bool stored = DoWriteChunks(array, offset, count, ref chunkIndex);
            if (!stored)
            {
                DoDelete("写", chunkIndex + 1);
            }
            return stored;
        }
        /// <summary>
        /// 写多个块
        /// </summary>
        /// <param name="chunkIndex">开始的Chunk索引，完成之后为输出Chunk的索引</param>
        private bool DoWriteChunks(byte[] array, int offset, int count, ref int chunkIndex)
        {
            // Writes count / chunkSize full chunks, then one shorter chunk for any remainder. For
            // example, 2,500,000 bytes give two full chunks (2,018,768 bytes), then a third chunk
            // of 481,232 bytes, leaving chunkCount at 3.
            chunkCount = 0;
            int n = (count / chunkSize);
            int end = offset + count;
            // One buffer of chunkSize bytes is reused for every chunk.
            byte[] buffer = new byte[chunkSize];
            {
                for (int i = 0; i < n; i++)
                {
                    if (!DoWrite(array, offset, chunkSize, buffer, ref chunkIndex))
                    {
                        return false;
                    }
                    offset += chunkSize;
                }
                if (offset < end)
                {
                    return DoWrite(array, offset, end - offset, buffer, ref chunkIndex);
                }
            }
            return true;
        }
        private bool DoWrite(byte[] array, int offset, int count, byte[] buffer, ref int chunkIndex)
        {
            string chunkKey = GetChunkKey(chunkIndex);
            TimeSpan validFor = GetValidFor();
            Array.Copy(array, offset, buffer, 0, count);
            bool stored;
            // A full chunk passes the whole buffer. The last, shorter chunk passes offset 0 and
            // count, so only the filled prefix is meant.
            if (count == chunkSize)
            {
                stored = memcached.Store(StoreMode.Set, chunkKey, buffer, validFor);
            }
            else // 最后一块
            {
                stored = memcached.Store(StoreMode.Set, chunkKey, buffer, 0, count, validFor);
            }
            if (!stored)
            {
                return false;
            }
            // The count and index advance only after a successful store. This is what lets Write
            // know how many chunks to delete.
            chunkCount++;
            chunkIndex++;
            return true;
        }
        /// <summary>
        /// 缓存保存12小时
        /// </summary>
        private static TimeSpan GetValidFor()
        {
            // Chunks and the count key all get the same 12-hour expiry.
            return new TimeSpan(12, 0, 0);

        }
        #endregion
        #region 读操作
        /// <summary>
        /// 读操作
        /// </summary>
        /// <returns>返回缓存的字节数数组</returns>
        public byte[] Read(int chunkCount, out int size)
        {
            // A chunk count of 0, which is what ReadChunkCount returns when the count key is
            // missing, means there is no entry. The method returns null with size 0 without
            // contacting memcached.
            if (chunkCount == 0)
            {
                size = 0;
                return null;
            }
            byte[] buffer = DoRead(chunkCount, out size);
            // If any chunk is missing or has the wrong length, the count key and all chunkCount
            // chunks are removed, so later reads do not keep hitting a partial entry.
            if (buffer == null)
            {
                DoDelete("读", chunkCount);
            }
            return buffer;
        }
        #endregion
        #region 删除操作
        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="chunkCount">内部块的多少</param>
        public bool Delete(int chunkCount)
        {
            return DoDelete(null, chunkCount);
        }
        private bool DoDelete(string state, int deleteChunkCount)
        {
            // The count key is removed first, so readers see no entry even if some chunk removals
            // fail. Failed chunk indices are collected and reported together.
            memcached.Remove(key);
            List<string> failed = new List<string>();
            for (int i = 0; i < deleteChunkCount; i++)
            {
                string chunkKey = GetChunkKey(i);
                if (!memcached.Remove(chunkKey))
                {
                    failed.Add(i.ToString());
                }
            }
            if (failed.Count > 0)
            {
                string fail = string.Join(",", failed.ToArray());
                string s = state == null ? null : state + "缓存失败后，";
                // When state is given, the warning begins with it, for example "写缓存失败后，". The
                // warning is logged only when debugging, and false is still returned.
                DebugWarn("{0}删除“{1}”失败：{2}", s, key, fail);
                return false;
            }
            return true;
        }
        #endregion
        private byte[] DoRead(int chunkCount, out int size)
        {
            // The field must be set before CheckBuffer runs, because CheckBuffer uses it to
            // recognise the last chunk.
            this.chunkCount = chunkCount;
            // Allocates room for full chunks. size reports the bytes actually copied, which is
            // smaller when the last chunk is short.
            byte[] r = new byte[chunkCount * chunkSize];
            int offset = 0;
            for (int i = 0; i < chunkCount; i++)
            {
                string chunkKey = GetChunkKey(i);
                byte[] buffer = (byte[])memcached.Get(chunkKey);
                buffer = CheckBuffer(i, chunkKey, buffer);
                if (buffer == null)
                {
                    size = 0;
                    return null;
                }
                int count = buffer.Length;
                Array.Copy(buffer, 0, r, offset, count);
                offset += count;
            }
            size = offset;
            return r;
        }
        private byte[] CheckBuffer(int chunkIndex, string chunkKey, byte[] buffer)
        {
            if (buffer == null)
            {
                DebugWarn("读取“{0}”返回空", chunkKey);
                return null;
            }
            // Every chunk except the last must be exactly chunkSize bytes. The last chunk is
            // accepted at any length.
            if (chunkIndex != this.chunkCount - 1 && buffer.Length != chunkSize)
            {
                DebugWarn("读取“{0}”返回的字节数 {1} 不对", chunkKey, buffer.Length);
                return null;
            }
            return buffer;
        }
        /// <summary>
        /// key + chunkIndex
        /// </summary>
        internal static string GetChunkKey(string key, int chunkIndex)
        {
            return key + "_" + chunkIndex;
        }
        #region GetChunkKey
        /// <summary>
        /// key + chunkIndex
        /// </summary>
        private string GetChunkKey(int chunkIndex)
        {
            return GetChunkKey(key, chunkIndex);
        }
        #endregion
        #region ChunkCount
        /// <summary>
        /// 块数
        /// </summary>
        public int ChunkCount
        {
            get { return chunkCount; }
        }
        /// <summary>
        /// 最后写入数据的块数
        /// </summary>
        private int chunkCount;
        /// <summary>
        /// 写入ChunkCount
        /// </summary>
        public void WriteChunkCount()
        {
            // Stores the count left by the last Write or Read on this instance.
            WriteChunkCount(chunkCount);
        }
        /// <summary>
        /// 写入ChunkCount
        /// </summary>
        public void WriteChunkCount(int writeChunkCount)
        {
            {
                // A failed store is only logged, and only when debugging. Readers then get 0 from
                // ReadChunkCount and treat the entry as absent.
                bool stored = memcached.Store(StoreMode.Set, key, writeChunkCount, GetValidFor());
                if (!stored)
                {
                    DebugWarn("写ChunkCount失败：{0}", key);
                }
            }
        }
        /// <summary>
        /// 读取ChunkCount
        /// </summary>
        public int ReadChunkCount()
        {
            object value = memcached.Get(key);
            // A missing count key reads as 0.
            return value != null ? (int)value : 0;
        }
        #endregion
        private void DebugWarn(string format, params object[] args)
        {
            // Warnings are silent unless the instance was created with isDebugging set.
            if (!isDebugging)
            {
                return;
            }
            string s = String.Format(format, args);
            Log.Warn(s);
        }
    }
}
