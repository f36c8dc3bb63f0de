/*
 * Builds a flat record of one IPv4 packet's addressing fields by reading its header at a given
 * offset, together with the transfer direction supplied by the caller.
 */
using System;

namespace IPLib
{
    public class DataAnalysisItemModel
    {
        public UInt32 SourceAddress { get; set; }
        public UInt16 SourcePort { get; set; }
        public UInt32 DestinationAddress { get; set; }
        public UInt16 DestinationPort { get; set; }
        public byte Protocol { get; set; }
        public int Size { get; set; }

        public DataTransmissionDirection Direction { get; set; }
        /// <summary>
        /// offset is where the IPv4 header starts. Addresses, protocol and total length come from
        /// their standard header positions, and the ports are read 20 and 22 bytes in, just past a
        /// header with no options.
        /// </summary>
        public DataAnalysisItemModel(byte[] data, UInt32 offset, DataTransmissionDirection direction)
        {
            this.Direction = direction;
            this.SourceAddress = BytesHelper.ReadUInt32(data, offset+12, true);
            this.SourcePort = BytesHelper.ReadUInt16(data, offset + 20, true);
            this.DestinationAddress = BytesHelper.ReadUInt32(data, offset + 16, true);
            this.DestinationPort = BytesHelper.ReadUInt16(data, offset + 22, true);
            this.Protocol = BytesHelper.ReadUInt8(data, offset + 9);
            this.Size = BytesHelper.ReadUInt16(data, offset + 2, true);
        }
    }
}
