/*
 * Rebuilds whole frames from the TCP byte stream coming back through a tunnel. Received bytes
 * collect in TemporaryBuffer. Each frame starts with a 32-byte encrypted header whose first two
 * bytes, once decrypted, give the frame's total length. Each complete frame is pushed with its
 * original bytes to RemoteServerReceiveEventLoopManager as a ReceiveFromServer event, tagged with
 * this socket's token and tunnel type.
 */
using System;

using System.Collections.Concurrent;

using System.Collections.Generic;


using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;


namespace IPLib
{
    public class TCPSocketAsync : ISocketAsync
    {
        private List<byte> TemporaryBuffer { get; set; } = null;
        public TCPSocketAsync(string serverAddress, ushort serverPort, LineTunnelType tunnelType)
            : base(SocketType.Stream, ProtocolType.Tcp, serverAddress, serverPort, tunnelType)
        {
            TemporaryBuffer = new List<byte>();
        }

        protected override void ProcessReceive(SocketAsyncEventArgs e)
        {
            // Copies only the bytes this receive delivered, starting at the args' offset.
            byte[] buffRecv = new byte[e.BytesTransferred];
            Array.Copy(e.Buffer, e.Offset, buffRecv, 0, e.BytesTransferred);
            TemporaryBuffer.AddRange(buffRecv);

            // Handles several frames arriving in one read, and stops when the remaining bytes do
            // not form a whole frame.
            while (TemporaryBuffer.Count >= 32)
            {
                // The header is decrypted on a copy, so the frame pushed below keeps its original
                // header bytes; the length is read with the true byte-order flag and cannot exceed
                // 65535.
                byte[] headPart = TemporaryBuffer.GetRange(0, 32).ToArray();
                Algorithm.EncryptionAndDecryption.DecryptionHeader(headPart, 0);
                ushort buffTotalLength = Algorithm.Bytes.Read.U16(headPart, 0, true);
                if (buffTotalLength < 32)
                {
                    //包长度小于包头长度，数据流已无法继续解析
                    TemporaryBuffer.Clear();
                    // RecvException also ends the receive loop, because StartRecv returns when the
                    // state is not Connected.
                    State = SocketState.RecvException;
                    break;
                }
                // Example: with 100 bytes held and a length of 60, one 60-byte frame is taken and
                // 40 bytes stay; if the next header says 50, the loop waits for more data.
                if (buffTotalLength > TemporaryBuffer.Count)
                {
                    break;
                }
                //获取完整数据
                var buff = TemporaryBuffer.GetRange(0, buffTotalLength).ToArray();
                //删除已经获取的数据
                TemporaryBuffer.RemoveRange(0, buffTotalLength);

                //封装EventLoopData
                EventLoopData eventLoopData = new EventLoopData(EventLoopType.ReceiveFromServer);
                eventLoopData.Buff = buff;
                eventLoopData.ReceivePortProtocolToken = this.PortProtocolToken;
                eventLoopData.TunnelType = TunnelType;
                RemoteServerReceiveEventLoopManager.Instance.Push(eventLoopData);
                // The receive time is refreshed only when a whole frame has been delivered.
                ReceiveTimestamp = DateTime.Now;
            }
        }
    }
}
