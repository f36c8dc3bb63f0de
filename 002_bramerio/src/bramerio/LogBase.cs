using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Windows.Forms;

namespace bramerio
{
    /// <summary>
    /// 日志类抽象
    /// </summary>
    abstract class LogBase
    {

        /// <summary>
        /// 待写入日志队列
        /// </summary>
        private ConcurrentQueue<object> _LogQueue { get; set; }

        /// <summary>
        /// 线程状态
        /// </summary>
        private EventWaitHandle _EventHandle { get; set; }

        /// <summary>
        /// 执行写入，子类实现
        /// </summary>
        protected abstract void DoWork();

        public LogBase()
        {
            _LogQueue = new ConcurrentQueue<object>();
            _EventHandle = new AutoResetEvent(false);
            // This is a background thread, so it does not keep the process alive and entries still
            // queued can be lost at exit.
            Thread thrededMessages = new Thread(MessageLoop) { IsBackground = true };
            thrededMessages.Start();
        }

        /// <summary>
        /// 写入日志队列
        /// </summary>
        /// <param name="sText"></param>
        public void Push(object sText)
        {
            //如果当前的日志条数比最大缓存数还多,那就删除之后再添加
            if (_LogQueue.Count >= LogSetting.MaxCacheCount)
            {
                // The oldest entry is dropped to keep the queue near MaxCacheCount. With 10000
                // queued, the first entry goes before the new one is added.
                Pop();
            }
            _LogQueue.Enqueue(sText);
            _EventHandle.Set();
        }

        /// <summary>
        /// 日志对列拉取数据
        /// </summary>
        /// <returns></returns>
        public object Pop()
        {
            // Returns an empty string when the queue is empty.
            object sText = string.Empty;
            if (!_LogQueue.IsEmpty)
            {
                _LogQueue.TryDequeue(out sText);
            }
            return sText;
        }

        /// <summary>
        /// 日志队列是否为空
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return _LogQueue.IsEmpty;
        }

        /// <summary>
        /// 线程处理队列数据
        /// </summary>
        /// <param name="value"></param>
        private void MessageLoop(object value)
        {
            while (true)
            {
                // Exceptions from DoWork are swallowed so the logging thread never ends.
                try
                {
                    if (IsEmpty())
                    {
                        // An AutoResetEvent stays signalled if Set comes before WaitOne, so an
                        // entry pushed between the check and the wait still wakes the thread.
                        _EventHandle.WaitOne();
                    }
                    DoWork();
                    Thread.Sleep(1);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
