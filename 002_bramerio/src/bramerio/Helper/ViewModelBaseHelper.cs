using GalaSoft.MvvmLight;
using System;
using System.Linq.Expressions;

namespace bramerio
{
    public static class ViewModelBaseHelper
    {
        /// <summary>
        /// 运行命令
        /// </summary>
        /// <param name="viewModelBase"></param>
        /// <param name="updatingFlag">属性标志</param>
        /// <param name="action"></param>
        public static void RunCommand(this ViewModelBase viewModelBase, Expression<Func<bool>> updatingFlag, Action action)
        {
            // The flag guards against reentry. While it is true, later calls return without
            // running the action.
            if (updatingFlag.GetPropertyValue())
            {
                return;
            }

            updatingFlag.SetPropertyValue(true);
            // The finally block clears the flag even when the action throws, so the command is not
            // left locked.
            try
            {
                action();
            }
            finally
            {
                updatingFlag.SetPropertyValue(false);
            }
        }
    }
}
