/*
 * Measures round-trip delay and loss from numbered heartbeats. Push records a send time under a
 * key and keeps at most 130 entries by dropping the smallest key. Update, called when the reply
 * for that key arrives, stores the elapsed milliseconds. GetDelayInformation summarizes entries
 * older than one second into average, minimum, maximum, deviation and loss percentage. One lock
 * serializes all four methods, so eviction and statistics see a consistent dictionary.
 */
using System;
using System.Collections.Concurrent;

namespace IPLib
{
    public class ServerHeartbeatData
    {
        public const int MAX_PACKET_COUNT = 130;
        /// <summary>
        /// Entries start at this value and count as lost until Update stores a smaller one.
        /// </summary>
        public const int MAX_DELATE = 1000;

        private ConcurrentDictionary<uint, HeartbeatDataBlock> TimeDictionary { get; set; }

        private object LockHelper = new();

        public ServerHeartbeatData()
        {
            TimeDictionary = new();
        }

        public void Push(uint key)
        {
            lock (LockHelper)
            {
                // A key that is already present keeps its original timestamp, because TryAdd does
                // not replace it.
                TimeDictionary.TryAdd(key, new HeartbeatDataBlock());
                // Eviction drops the lowest key; for example, after keys 1 to 131 are pushed, key
                // 1 goes. If keys grow with each send, that is the oldest heartbeat.
                if (TimeDictionary.Count > MAX_PACKET_COUNT)
                {
                    uint min = uint.MaxValue;
                    foreach (var item in TimeDictionary)
                        if (min > item.Key) min = item.Key;
                    try
                    {
                        TimeDictionary.TryRemove(min, out var _);
                    }
                    catch { }
                }
            }
        }

        public int Update(uint key)
        {
            lock (LockHelper)
            {
                try
                {
                    // Unknown or evicted keys yield MAX_DELATE, the same value a lost reply has.
                    if (TimeDictionary.TryGetValue(key, out var result))
                    {
                        // Delay is measured from the Push time, so a second Update for the same
                        // key overwrites it with a larger value.
                        result.MillisecondsDelay = (int)(DateTime.Now - result.Timestamp).TotalMilliseconds;
                        return result.MillisecondsDelay;
                    }
                }
                catch { }
                return MAX_DELATE;
            }
        }

        public void Clear()
        {
            lock (LockHelper)
            {
                TimeDictionary.Clear();
            }
        }

        public DelayInformation GetDelayInformation()
        {
            lock (LockHelper)
            {
                DelayInformation result = new() { Port = 8000 };
                int total = 0;
                int accpet = 0;
                int lost = 0;
                int delay = 0;
                int mdev = 0;
                int minDelay = MAX_DELATE;
                int maxDelay = 0;
                foreach (var item in TimeDictionary)
                {
                    // Entries younger than one second are skipped, since their reply may still
                    // arrive; each older entry counts as sent.
                    if (!((DateTime.Now - item.Value.Timestamp).TotalMilliseconds < 1000))
                    {
                        total++;
                        // Any delay of MAX_DELATE or more counts as lost, so replies taking 1000
                        // ms or longer are treated like missing ones.
                        if (item.Value.MillisecondsDelay >= MAX_DELATE) lost++;
                        else
                        {
                            accpet++;
                            delay += item.Value.MillisecondsDelay;
                            mdev += item.Value.MillisecondsDelay * item.Value.MillisecondsDelay;
                            if (minDelay > item.Value.MillisecondsDelay) minDelay = item.Value.MillisecondsDelay;
                            if (maxDelay < item.Value.MillisecondsDelay) maxDelay = item.Value.MillisecondsDelay;
                        }
                    }
                }

                // With no accepted replies, every delay field is MAX_DELATE and loss is 100
                // percent.
                if (accpet == 0)
                {
                    result.SendPacketCount = total;
                    result.AveDelay = MAX_DELATE;
                    result.Lost = 100;
                    result.Mdev = MAX_DELATE;
                    result.Delay = MAX_DELATE;
                    result.MinDelay = MAX_DELATE;
                    result.MaxDelay = MAX_DELATE;
                }
                else
                {
                    result.SendPacketCount = total;
                    // Integer arithmetic throughout. Example: delays 10, 20 and 30 plus one loss
                    // out of four give AveDelay 20 and Lost 25. Mdev is sqrt(1400/3 - 400), about
                    // 8.16, truncated to 8.
                    result.AveDelay = delay / accpet;
                    result.Lost = (int)((lost * 1.0 / total) * 100.0);
                    result.Mdev = (int)Math.Sqrt((mdev * 1.0 / accpet) - (result.AveDelay * result.AveDelay));
                    result.Delay = result.AveDelay;
                    result.MinDelay = minDelay;
                    result.MaxDelay = maxDelay;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// One heartbeat: its send time and measured delay, which starts at MAX_DELATE so the heartbeat
    /// counts as lost until Update records a reply.
    /// </summary>
    public class HeartbeatDataBlock
    {
        public DateTime Timestamp { get; set; }
        public int MillisecondsDelay { get; set; }
        public HeartbeatDataBlock()
        {
            Timestamp = DateTime.Now;
            MillisecondsDelay = ServerHeartbeatData.MAX_DELATE;
        }
    }
}
