/*
 * Holds the acceleration pattern for a page: the load command takes it from a command parameter,
 * and the confirm command stores it and announces it.
 */
using System;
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
			get
			{
				return _Type;
			}
			set
			{
				// Set raises a change notification for "Type" only when the new value differs from
				// the stored one.
				Set("Type", ref _Type, value);
			}
		}

		public ICommand LoadedCommnad
		{
			get
			{
				return _LoadedCommnad;
			}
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
			get
			{
				return _ConfirmCommand;
			}
			set
			{
				_ConfirmCommand = value;
			}
		}

		public AccelerationPatternViewModel()
		{
			ProtectionRuntime.RuntimeStub.Initialize();
			LoadedCommnad = new RelayCommand<object>(LoadedCommnadExcute);
			ConfirmCommand = new RelayCommand(ConfirmCommandExcute);
		}

		private void LoadedCommnadExcute(object value)
		{
			AccelerationPatternType type;
			// Any parameter that is not an AccelerationPatternType, null included, is ignored and
			// leaves Type unchanged.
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
		private void ConfirmCommandExcute()
		{
			// The pattern is stored under the current-pattern key before it is sent, boxed as
			// object, to subscribers registered for this token.
			DDIC.Write(EKey.CurrentAccelerationPattern, Type);
			Messenger.Default.Send<object>(Type, MessengerToken.ChangeCurrentAccelerationPatternCommand);
		}
	}
}
