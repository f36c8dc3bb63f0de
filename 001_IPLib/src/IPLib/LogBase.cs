/*
 * Base for queued loggers. Push adds an item from any thread and signals a background thread,
 * which calls the derived DoWork once per item until the queue drains and then waits again. The
 * queue is held near 100000 entries by discarding the oldest one.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
namespace IPLib
{
    internal abstract class LogBase
    {
        protected abstract void DoWork();


        #region 字段属性

        private ConcurrentQueue<Object> _LogQueue { get; set; }
        private EventWaitHandle _EventHandle { get; set; }

        #endregion
        /// <summary>
        /// 构造
        /// </summary>
        public LogBase()
        {

            _LogQueue = new ConcurrentQueue<object>();
            _EventHandle = new AutoResetEvent(false);
            Thread eventLoopThread = new Thread(MessageLoop);
            eventLoopThread.IsBackground = true;
            eventLoopThread.Start();
        }


        #region 对外接口


        /// <summary>
        /// 入队事件
        /// </summary>
        /// <param name="sText"></param>
        public void Push(Object sText)
        {
            // At the cap the oldest entry is dropped to make room, so long bursts lose early
            // messages instead of growing the queue further.
            if (_LogQueue.Count >= 100000)
            {
                Pop();
            }

            _LogQueue.Enqueue(sText);

            _EventHandle.Set();
        }

        /// <summary>
        /// 出队
        /// </summary>
        /// <returns></returns>
        public Object Pop()
        {
            Object EventKernelInstance = string.Empty;

            if (!_LogQueue.IsEmpty)
            {
                _LogQueue.TryDequeue(out EventKernelInstance);
            }

            return EventKernelInstance;
        }

        /// <summary>
        /// 是否为空
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return _LogQueue.IsEmpty;
        }

        #endregion

        #region 私有方法

        private void MessageLoop(Object value)
        {
            while (true)
            {
                try
                {
                    if (IsEmpty())
                    {
                        // With an AutoResetEvent, several Pushes can collapse into one signal, so
                        // the loop rechecks IsEmpty on each pass instead of waiting once per item.
                        _EventHandle.WaitOne();
                    }
                    // Exceptions from DoWork are swallowed so the thread keeps running; the 1 ms
                    // sleep limits the loop to one item per pass.
                    DoWork();
                    Thread.Sleep(1);
                }
                catch { }
            }
        }

        #endregion
    }
}
