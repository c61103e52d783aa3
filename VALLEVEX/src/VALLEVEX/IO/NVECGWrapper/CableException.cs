/*
 * Thrown by ChannelsAmountConverter when the wire count is unsupported.
 */
using System;
namespace VALLEVEX.IO.NVECGWrapper
{
    public sealed class CableException : Exception
    {
        public CableException(string message) : base(message)
        {
        }
    }
}
