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

    }
}
