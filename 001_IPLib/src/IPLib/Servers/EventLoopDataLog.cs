/*
 * Queues events and processes them on one background thread that runs registered handlers in
 * order. Handlers are registered before Start and kept sorted by type and then level. Push
 * enqueues an event and wakes the thread. Each event visits the handlers of its current type, then
 * moves on to the next registered type. EventLoopDataLog collects handler tags and messages along
 * the way.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IPLib
{
    public struct EventLoopDataLog
    {
        private string Content;

        public EventLoopDataLog(string content)
        {
            Content = content;
        }

        /// <summary>
        /// Each entry is wrapped in 【】 and appended, so "x" followed by Add("a") gives "x【a】". On a
        /// default instance, Content starts as null and the same call gives "【a】". Because this is
        /// a struct, calling Add on a copy leaves the original unchanged.
        /// </summary>
        public void Add(string content)
        {
            Content += "【" + content + "】";
        }

        public override string ToString()
        {
            return Content;
        }
    }

    public abstract class EventLoopManagerBase
    {
        private ConcurrentQueue<EventLoopData> _EventLoopQueue;
        private EventWaitHandle _EventHandle;
        private int _MaximumQueueCount;
        private bool _IsStartup;

        private List<EventLoopMothed> _EventLoopMothedList;
        public EventLoopManagerBase(int maximumQueueCount = 10000)
        {
            _MaximumQueueCount = maximumQueueCount;
            _IsStartup = false;
            _EventLoopQueue = new ConcurrentQueue<EventLoopData>();
            _EventLoopMothedList = new List<EventLoopMothed>();
            _EventHandle = new AutoResetEvent(false);
        }

        public void Register(EventLoopType type, EventLoopMothedDelegate mothed, EventLoopLevel level, string tag)
        {
            // Registration is refused while running because the background thread iterates this
            // list without locking.
            if (_IsStartup)
            {
                return;
            }
            _EventLoopMothedList.Add(new EventLoopMothed(type, level, mothed, tag));
            // The list is re-sorted after every add. OrderBy is stable, so handlers with equal
            // type and level stay in registration order.
            _EventLoopMothedList = _EventLoopMothedList.OrderBy(t => t.Type).ThenBy(t => t.Level).ToList();
        }

        public void Push(EventLoopData e)
        {
            // When the queue is full, the oldest event is dropped. With the default cap of 10000,
            // pushing event 10001 discards event 1.
            if (_EventLoopQueue.Count >= _MaximumQueueCount)
            {
                _EventLoopQueue.TryDequeue(out EventLoopData removeData);
            }

            _EventLoopQueue.Enqueue(e);
            _EventHandle.Set();
        }

        public void Push(EventLoopType type, EventLoopData e)
        {
            e.Type = type;
            Push(e);
        }

        public void Start()
        {
            if (_IsStartup)
            {
                return;
            }
            _IsStartup = true;
            new Thread(Loop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The thread is woken so it can see the cleared flag and exit. Pending events and all
        /// handlers are then discarded, so handlers must be registered again before the next Start.
        /// </summary>
        public void Stop()
        {
            if (!_IsStartup)
            {
                return;
            }
            _IsStartup = false;
            _EventHandle.Set();
            Thread.Sleep(100);
            while (_EventLoopQueue != null && !_EventLoopQueue.IsEmpty)
            {
                if (!_EventLoopQueue.TryDequeue(out EventLoopData data))
                {
                    break;
                }
            }

            try
            {
                _EventLoopMothedList?.Clear();
            }
            catch
            {

            }

        }

        /// <summary>
        /// A handler returning true ends processing at once, and no trace is logged. If a handler
        /// returns false and leaves the type unchanged, the event takes the type of the next list
        /// entry. For example, with handlers [A, A, B], an A event runs all three.
        /// </summary>
        protected void DoWork(EventLoopData e)
        {
            try
            {
                for (int i = 0; i < _EventLoopMothedList.Count; i++)
                {
                    if (e.Type != _EventLoopMothedList[i].Type)
                    {
                        continue;
                    }
                        e.Log.Add(_EventLoopMothedList[i].Tag ?? "");

                        if (_EventLoopMothedList[i].Mothed.Invoke(e))
                        {
                            return;
                        }

                        if (e.Type == _EventLoopMothedList[i].Type && i + 1 < _EventLoopMothedList.Count)
                        {
                            e.Type = _EventLoopMothedList[i + 1].Type;
                        }
                }
                KLog.EVENTLOOP($"{e.Log}");
            }
            catch (Exception ex)
            {
                KLog.ERROR($"异常：{e} {ex.Message}");
            }
        }

        private void Loop(object obj)
        {
            while (_IsStartup)
            {
                try
                {
                    // The event is waited on only when the queue is empty. Because it is an
                    // auto-reset event, one Set releases one wait.
                    if (_EventLoopQueue.IsEmpty)
                    {
                        _EventHandle.WaitOne();
                    }

                    if (!_IsStartup)
                    {
                        break;
                    }

                    if (!_EventLoopQueue.TryDequeue(out EventLoopData data))
                    {
                        continue;
                    }

                    DoWork(data);
                }
                catch
                {
                }
            }

        }
    }
}
