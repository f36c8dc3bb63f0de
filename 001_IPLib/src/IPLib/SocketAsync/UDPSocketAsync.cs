/*
 * UDP tunnel socket whose receive handler copies exactly BytesTransferred bytes from the event
 * args buffer into a new array. It queues that array as a ReceiveFromServer event tagged with the
 * socket's port, protocol and tunnel, then updates the receive timestamp.
 */
using System;
using System.Net.Sockets;

namespace IPLib
{
	public class UDPSocketAsync : ISocketAsync
	{
		public UDPSocketAsync(string serverAddress, ushort serverPort, LineTunnelType tunnelType) : base(SocketType.Dgram, ProtocolType.Udp, serverAddress, serverPort, tunnelType)
		{
		}

		protected override void ProcessReceive(SocketAsyncEventArgs e)
		{
			byte[] buffRecv = new byte[e.BytesTransferred];
			Array.Copy(e.Buffer, e.Offset, buffRecv, 0, e.BytesTransferred);
			EventLoopData eventLoopData = new EventLoopData(EventLoopType.ReceiveFromServer);
			eventLoopData.Buff = buffRecv;
			eventLoopData.ReceivePortProtocolToken = this.PortProtocolToken;
			eventLoopData.TunnelType = this.TunnelType;
			RemoteServerReceiveEventLoopManager.Instance.Push(eventLoopData);
			this.ReceiveTimestamp = DateTime.Now;
		}
	}
}
