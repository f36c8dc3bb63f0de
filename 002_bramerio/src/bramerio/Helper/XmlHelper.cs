using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace bramerio
{
    public class XmlHelper
    {
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T">反序列化对象类型</typeparam>
        /// <param name="data">要反序列化的字符串</param>
        /// <returns>反序列化对象</returns>
        public static T Read<T>(string data)
        {
            T result = default(T);
            using (var reader = new StringReader(data))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                var x = new XmlSerializer(typeof(T));
                result = (T)x.Deserialize(xmlReader);
            }
            return result;
        }
    }
}
