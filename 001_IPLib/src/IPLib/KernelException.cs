/*
 * Exception that carries a KernelExceptionType alongside its message, set once in the constructor.
 */
using System;

namespace IPLib
{
    public class KernelException : Exception
    {
        public KernelExceptionType Type { get; set; }
        public KernelException(string message, KernelExceptionType type) : base(message)
        {
            this.Type = type;
        }
    }
}
