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

		public ServerHeartbeat(LineTunnelType tunnelType, EchoType echoType, ProtocolType protocolType = ProtocolType.Udp)
		{
			this.TunnelType = tunnelType;
			this.EchoType = echoType;
			this.ProtocolType = protocolType;
			this.HeartbeatTimes = 0u;
			this.HeartbeatData = new ServerHeartbeatData();
			this.HeartbeatTimer = new Timer(1000.0);
			this.HeartbeatTimer.Elapsed += this.OnHeartbeatCallback;
			this.HeartbeatTimer.AutoReset = true;
			this.HeartbeatTimer.Enabled = true;
		}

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
			long num = 37L + (long)"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".Length;
			byte[] array = new byte[num];
			Array.Copy(System.Text.Encoding.ASCII.GetBytes("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ"), 0L, array, 37L, (long)"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".Length);
			LineTunnleToken token = (this.TunnelType == LineTunnelType.GAME) ? GlobalParameters.GameLineTunnel : GlobalParameters.MovieLineTunnel;
			RenrelixPackageType renrelixPackageType = (this.EchoType == EchoType.Entrance) ? RenrelixPackageType.GOGOX_REQUEST_ECHO : RenrelixPackageType.GOGOX_REQUEST_ECHO_TO_REMOTE;
			Pack.RENRELIX(array, (ushort)num, token, renrelixPackageType, false, 0u);
			Bytes.Write.U32(array, 32u, this.HeartbeatTimes, true);
			Bytes.Write.U08(array, 36u, (byte)this.EchoType);
			this.HeartbeatData.Push(this.HeartbeatTimes);
			this.HeartbeatTimes += 1u;
			EncryptionAndDecryption.Encryption(array, 0u, (uint)num);
			EventLoopData eventLoopData = new EventLoopData((this.TunnelType == LineTunnelType.GAME) ? EventLoopType.ForwardEventLoopForGameLine : EventLoopType.ForwardEventLoopForMovieLine);
			eventLoopData.Buff = array;
			eventLoopData.IPQuintet = new IPQuintetToken();
			eventLoopData.TunnelType = this.TunnelType;
			eventLoopData.PacketType = 1911u;
			if (this.ProtocolType == ProtocolType.Udp)
			{
				eventLoopData.IPQuintet.Protocol = Convert.ToByte(1u);
			}
			else
			{
				eventLoopData.IPQuintet.Protocol = Convert.ToByte(6u);
			}
			eventLoopData.Log.Add(string.Format("#类型:{0}   #类别:{1}   #协议:{2} 心跳数据包", this.TunnelType, this.EchoType, this.ProtocolType));
			ForwardEventLoopManager.Instance.Push(eventLoopData);
		}

		public void Receive(EventLoopData e)
		{
			uint num = Bytes.Read.U32(e.Buff, 32u, true);
			int num2 = this.HeartbeatData.Update(num);
			e.Log.Add(string.Format("#类型:{0}    #类别:{1}  #编号:{2}    #延迟:{3}ms   #协议:{4}", new object[]
			{
				this.TunnelType,
				this.EchoType,
				num,
				num2,
				this.ProtocolType
			}));
		}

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
