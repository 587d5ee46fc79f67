/*
 * Wraps a response output stream so that every byte written to it is also copied into an in-memory
 * RecordStream, letting code that runs after the response is produced measure what was sent. Write
 * appends to RecordStream before passing the same range to the wrapped stream, and every other
 * member forwards to the wrapped stream unchanged. LogModule installs it as Response.Filter in
 * BeginRequest and reads it back in EndRequest.
 */
using System.IO;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 用于分析 HttpApplication OnEndRequest 时期的 HttpResponse 实际输出的字符长度
    /// </summary>
    public class ResponseSniffer : Stream
    {
        /// <summary>
        /// The wrapped stream, set by the constructor; every forwarded call goes to it.
        /// </summary>
        private readonly Stream ResponseStream; //此属性记录HttpResponse的字符流
        /// <summary>
        /// Receives a copy of every Write; nothing in this class clears it, so it grows with the
        /// full size of the output.
        /// </summary>
        private MemoryStream m_RecordStream;//记录的输出

        /// <summary>
        /// 获取记录的输出流
        /// <br/>实例化之后，稍晚时期通过获取此属性得到服务端输出的字符总数
        /// </summary>
        public MemoryStream RecordStream
        {
            get { return m_RecordStream; }
            // Replacing the stream sends later copies to the new one; setting null makes the next
            // Write throw.
            set { m_RecordStream = value; }
        }
        public override bool CanRead
        {
            get { return ResponseStream.CanRead; }
        }
        public override bool CanSeek
        {
            get { return ResponseStream.CanSeek; }
        }
        public override bool CanWrite
        {
            get { return ResponseStream.CanWrite; }
        }
        public override void Flush()
        {
            ResponseStream.Flush();
        }
        public override long Length
        {
            get { return ResponseStream.Length; }
        }
        public override long Position
        {
            get { return ResponseStream.Position; }
            set { ResponseStream.Position = value; }
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            return ResponseStream.Read(buffer, offset, count);
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            return ResponseStream.Seek(offset, origin);
        }
        public override void SetLength(long value)
        {
            ResponseStream.SetLength(value);
        }
        /// <summary>
        /// 重写输出函数
        /// <br/>通过MemoryStream获取每次HttpResponse的输出，然后输出至本地
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            //将HttpResponse输出的缓冲拷贝到本地的RecordStream中
            RecordStream.Write(buffer, offset, count);
            //处理原始输出
            this.ResponseStream.Write(buffer, offset, count);
        }
        /// <summary>
        /// Each instance creates its own empty MemoryStream, so every request that installs a
        /// sniffer records only its own output.
        /// </summary>
        public ResponseSniffer(Stream stream)
        {
            RecordStream = new MemoryStream();
            this.ResponseStream = stream;
        }
    }
}
