using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
	/// <summary>
	///     加速模式的页面的视图模型
	/// </summary>
	public class AccelerationPatternViewModel : ViewModelBase
	{
		/// <summary>
		///     加速模式
		/// </summary>
		private AccelerationPatternType _Type;

		private ICommand _LoadedCommnad;

		private ICommand _ConfirmCommand;

		/// <summary>
		///     加速模式
		/// </summary>
		public AccelerationPatternType Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _Type;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Set("Type", ref _Type, value);
			}
		}

		public ICommand LoadedCommnad
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ICommand command = _LoadedCommnad;
				return command;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_LoadedCommnad = value;
			}
		}

		/// <summary>
		///     确认命令
		/// </summary>
		public ICommand ConfirmCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ICommand command = _ConfirmCommand;
				return command;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ConfirmCommand = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AccelerationPatternViewModel()
		{
			ProtectionRuntime.RuntimeStub.Initialize();
			LoadedCommnad = new RelayCommand<object>(LoadedCommnadExcute);
			ConfirmCommand = new RelayCommand(ConfirmCommandExcute);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadedCommnadExcute(object value)
		{
			AccelerationPatternType type;
			if (value is AccelerationPatternType)
			{
				type = (AccelerationPatternType)value;
			}
			else
			{
				return;
			}
			Type = type;
		}

		/// <summary>
		///     确认命令的处理方法
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConfirmCommandExcute()
		{
			DDIC.Write(EKey.CurrentAccelerationPattern, Type);
			Messenger.Default.Send<object>(Type, MessengerToken.ChangeCurrentAccelerationPatternCommand);
		}
	}
}
