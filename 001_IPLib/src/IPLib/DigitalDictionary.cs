#region Preprocessor directives

#define Quadruple

#endregion


#region Using directives

using System;
using System.Runtime;
#if Quadruple
using IntType = System.Int64;
#else
using IntType = System.Int32;
using QuadType = System.Int64;
#endif

#endregion


namespace IPLib   // Internet Protocol Library..
{
#if Quadruple
    public partial class DigitalDictionary
#endif
    {
#region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DigitalDictionary() { }

#endregion

        /// <summary>
        /// 加解密正文所用的字节字典，下标为 随机数(1-255) + 正文偏移
        /// </summary>
        public static readonly byte[] UINT8_DIC = CreateUInt8Dictionary();

        private static byte[] CreateUInt8Dictionary()
        {
            byte[] dic = new byte[UInt16.MaxValue + Byte.MaxValue + 2];
            UInt32 seed = 0x9E3779B9;
            for (int i = 0; i < dic.Length; i++)
            {
                seed = seed * 1103515245 + 12345;
                dic[i] = (byte)(seed >> 16);
            }
            return dic;
        }

    }
}
