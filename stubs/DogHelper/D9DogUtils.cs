// Stands in for D9.DogHelper.D9DogUtils: how the licence messages travel as bytes (JSON in UTF-8).
using System.IO;
using System.Runtime.Serialization.Json;

namespace D9.DogHelper
{
    /// <summary>
    /// 授权消息与字节之间的转换
    /// </summary>
    public static class D9DogUtils
    {
        /// <summary>
        /// 对象转成 JSON 字节
        /// </summary>
        public static byte[] DataToByte<T>(T data)
        {
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream())
            {
                json.WriteObject(ms, data);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// JSON 字节转成对象
        /// </summary>
        public static T JsonDeserialize<T>(byte[] source)
        {
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream(source))
            {
                return (T)json.ReadObject(ms);
            }
        }
    }
}
