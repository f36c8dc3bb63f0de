/*
 * Sends a numbered echo request on one tunnel and protocol every second and measures the replies.
 * A System.Timers.Timer fires OnHeartbeatCallback, which publishes the current delay snapshot to
 * GlobalParameters and adjusts the UDP tunnel's send multiple from its loss rate. The callback
 * then builds, numbers, encrypts and queues a heartbeat. Receive is called with each reply and
 * passes its number to the same HeartbeatData, which pairs it with the pushed sequence to give a
 * delay.
 */
using static IPLib.Algorithm;
using System;
using System.Net.Sockets;
using System.Timers;

namespace IPLib
{
	public class ServerHeartbeat
	{
		private const int HeartbeatInterval = 1000;

		protected LineTunnelType TunnelType
		{
			get;
			set;
		}

		protected EchoType EchoType
		{
			get;
			set;
		}

		private Timer HeartbeatTimer
		{
			get;
			set;
		}

		/// <summary>
		/// Sequence number of the next heartbeat, starting at 0.
		/// </summary>
		private uint HeartbeatTimes
		{
			get;
			set;
		}

		private ServerHeartbeatData HeartbeatData
		{
			get;
			set;
		}

		private ProtocolType ProtocolType
		{
			get;
			set;
		}

		/// <summary>
		/// The timer is enabled at the end of construction, so heartbeats begin about one second
		/// after the object exists, with no separate start call.
		/// </summary>
		public ServerHeartbeat(LineTunnelType tunnelType, EchoType echoType, ProtocolType protocolType = ProtocolType.Udp)
		{
			this.TunnelType = tunnelType;
			this.EchoType = echoType;
			this.ProtocolType = protocolType;
			this.HeartbeatTimes = 0u;
			this.HeartbeatData = new ServerHeartbeatData();
			this.HeartbeatTimer = new Timer(HeartbeatInterval);
			this.HeartbeatTimer.Elapsed += this.OnHeartbeatCallback;
			this.HeartbeatTimer.AutoReset = true;
			this.HeartbeatTimer.Enabled = true;
		}

		/// <summary>
		/// Switches between normal, double and triple sending based on the loss rate, once at least
		/// 120 sent packets are counted. From normal: loss below NormalMaximum stays normal, loss
		/// up to DoubleMaximum goes double, and anything above goes triple. From double: below
		/// DoubleMinimum goes normal, and at or above DoubleMaximum goes triple. From triple: below
		/// TripleMinimum goes double first; otherwise, below DoubleMinimum goes normal.
		/// </summary>
		private void UpdateMultiple(LineTunnleToken lineTunnleToken, DelayInformation delayInformation)
		{
			if (delayInformation.SendPacketCount < 120)
			{
				return;
			}
			if (lineTunnleToken.Multiple == MultipleType.Haploid)
			{
				if (delayInformation.Lost < lineTunnleToken.MultipleLost.NormalMaximum)
				{
					return;
				}
				if (delayInformation.Lost <= lineTunnleToken.MultipleLost.DoubleMaximum)
				{
					lineTunnleToken.Multiple = MultipleType.Double;
					KLog.MultiIssued(string.Format("{0} {1} 开启双倍发包，当前丢包{2}%", this.TunnelType, this.ProtocolType, delayInformation.Lost));
					return;
				}
				lineTunnleToken.Multiple = MultipleType.Triple;
				KLog.MultiIssued(string.Format("{0} {1} 开启三倍发包，当前丢包{2}%", this.TunnelType, this.ProtocolType, delayInformation.Lost));
			}
			else if (lineTunnleToken.Multiple == MultipleType.Double)
			{
				if (delayInformation.Lost < lineTunnleToken.MultipleLost.DoubleMinimum)
				{
					lineTunnleToken.Multiple = MultipleType.Haploid;
					KLog.MultiIssued(string.Format("{0} {1} 关闭双倍发包，变更为正常发包，当前丢包{2}%", this.TunnelType, this.ProtocolType, delayInformation.Lost));
					return;
				}
				if (delayInformation.Lost >= lineTunnleToken.MultipleLost.DoubleMaximum)
				{
					lineTunnleToken.Multiple = MultipleType.Triple;
					KLog.MultiIssued(string.Format("{0} {1} 关闭双倍发包，开启三倍发包，当前丢包{2}%", this.TunnelType, this.ProtocolType, delayInformation.Lost));
				}
			}
			else if (lineTunnleToken.Multiple == MultipleType.Triple)
			{
				if (delayInformation.Lost < lineTunnleToken.MultipleLost.TripleMinimum)
				{
					lineTunnleToken.Multiple = MultipleType.Double;
					KLog.MultiIssued(string.Format("{0} {1} 关闭三倍发包，变更为双倍发包，当前丢包{2}%", this.TunnelType, this.ProtocolType, delayInformation.Lost));
					return;
				}
				if (delayInformation.Lost < lineTunnleToken.MultipleLost.DoubleMinimum)
				{
					lineTunnleToken.Multiple = MultipleType.Haploid;
					KLog.MultiIssued(string.Format("{0} {1} 关闭三倍发包，变更为正常发包，当前丢包{2}%", this.TunnelType, this.ProtocolType, delayInformation.Lost));
				}
			}
		}

		private void OnHeartbeatCallback(object sender, ElapsedEventArgs e)
		{
			// Elapsed runs on a thread-pool thread. Only the UDP heartbeats drive UpdateMultiple;
			// the TCP ones just publish their snapshot.
			if (this.TunnelType == LineTunnelType.GAME && this.ProtocolType == ProtocolType.Udp)
			{
				GlobalParameters.GameUDPEntranceDelayInfomation = this.HeartbeatData.GetDelayInformation();
				this.UpdateMultiple(GlobalParameters.GameLineTunnel, GlobalParameters.GameUDPEntranceDelayInfomation);
			}
			else if (this.TunnelType == LineTunnelType.GAME && this.ProtocolType == ProtocolType.Tcp)
			{
				GlobalParameters.GameTCPEntranceDelayInfomation = this.HeartbeatData.GetDelayInformation();
			}
			else if (this.TunnelType == LineTunnelType.MOVIE && this.ProtocolType == ProtocolType.Udp)
			{
				GlobalParameters.MovieUDPEntranceDelayInfomation = this.HeartbeatData.GetDelayInformation();
				this.UpdateMultiple(GlobalParameters.MovieLineTunnel, GlobalParameters.MovieUDPEntranceDelayInfomation);
			}
			else if (this.TunnelType == LineTunnelType.MOVIE && this.ProtocolType == ProtocolType.Tcp)
			{
				GlobalParameters.MovieTCPEntranceDelayInfomation = this.HeartbeatData.GetDelayInformation();
			}
			DelayInformation delayInformation = this.HeartbeatData.GetDelayInformation();
			KLog.Delay(string.Format("#类型:{0}   #类别:{1}   #协议:{2} #详细信息 {3}", new object[]
			{
				this.TunnelType,
				this.EchoType,
				this.ProtocolType,
				delayInformation
			}));
			// The frame is a 37-byte header followed by the ASCII content. Pack.RENRELIX fills the
			// header, then the sequence number goes at RENRELIX2 and the echo type at byte 36.
			long length = 37L + HEARTBEAT_DATA.CONTENT.Length;
			byte[] buff = new byte[length];
			Array.Copy(System.Text.Encoding.ASCII.GetBytes(HEARTBEAT_DATA.CONTENT), 0L, buff, 37L, HEARTBEAT_DATA.CONTENT.Length);
			LineTunnleToken token = (this.TunnelType == LineTunnelType.GAME) ? GlobalParameters.GameLineTunnel : GlobalParameters.MovieLineTunnel;
			RenrelixPackageType renrelixPackageType = (this.EchoType == EchoType.Entrance) ? RenrelixPackageType.GOGOX_REQUEST_ECHO : RenrelixPackageType.GOGOX_REQUEST_ECHO_TO_REMOTE;
			Pack.RENRELIX(buff, (ushort)length, token, renrelixPackageType, false, 0u);
			Bytes.Write.U32(buff, CONSTANTS.HEADER_LENGTH.RENRELIX2, this.HeartbeatTimes, true);
			Bytes.Write.U08(buff, 36u, (byte)this.EchoType);
			// The number is pushed before it is incremented, so the reply carrying it can be
			// matched in Receive. Encryption comes last so it covers every field written above.
			this.HeartbeatData.Push(this.HeartbeatTimes);
			this.HeartbeatTimes += 1u;
			EncryptionAndDecryption.Encryption(buff, 0u, (uint)length);
			EventLoopData eventLoopData = new EventLoopData((this.TunnelType == LineTunnelType.GAME) ? EventLoopType.ForwardEventLoopForGameLine : EventLoopType.ForwardEventLoopForMovieLine);
			eventLoopData.Buff = buff;
			eventLoopData.IPQuintet = new IPQuintetToken();
			eventLoopData.TunnelType = this.TunnelType;
			eventLoopData.PacketType = 1911u;
			if (this.ProtocolType == ProtocolType.Udp)
			{
				eventLoopData.IPQuintet.Protocol = 1;
			}
			else
			{
				eventLoopData.IPQuintet.Protocol = (byte)ProtocolType.Tcp;
			}
			eventLoopData.Log.Add(string.Format("#类型:{0}   #类别:{1}   #协议:{2} 心跳数据包", this.TunnelType, this.EchoType, this.ProtocolType));
			ForwardEventLoopManager.Instance.Push(eventLoopData);
		}

		/// <summary>
		/// Reads the echoed number from the same offset the request wrote it to, and lets
		/// HeartbeatData turn it into a delay in milliseconds, which is only logged here.
		/// </summary>
		public void Receive(EventLoopData e)
		{
			uint number = Bytes.Read.U32(e.Buff, CONSTANTS.HEADER_LENGTH.RENRELIX2, true);
			int delay = this.HeartbeatData.Update(number);
			e.Log.Add(string.Format("#类型:{0}    #类别:{1}  #编号:{2}    #延迟:{3}ms   #协议:{4}", new object[]
			{
				this.TunnelType,
				this.EchoType,
				number,
				delay,
				this.ProtocolType
			}));
		}

		/// <summary>
		/// Stops and disposes the timer; any exception, such as one from a second call, is
		/// swallowed.
		/// </summary>
		public void ReleaseSesources()
		{
			try
			{
				this.HeartbeatTimer.Stop();
				this.HeartbeatTimer.Dispose();
			}
			catch
			{
			}
		}
	}
}
