/*
 * Converts local DateTime values to millisecond counts since the Unix epoch, with the epoch
 * shifted into local time via TimeZone.CurrentTimeZone. It also turns such counts back into times
 * and measures the milliseconds elapsed since a given count.
 */
using System;

namespace bramerio
{
    public class TimerHelper
    {
        public static string GetTimeStamp(DateTime time)
        {
            return ConvertDateTimeToLong(time).ToString();
        }

        public static long ConvertDateTimeToLong(DateTime time)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            // A tick is 100 ns, so dividing by 10000 gives whole milliseconds, for example
            // 15000000 ticks becomes 1500.
            return (time.Ticks - startTime.Ticks) / 10000;
            //除10000调整为13位 
        }

        private static DateTime ConvertStringToDateTime(string timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Appending "0000" multiplies the millisecond text by 10000 to give ticks, so "1500"
            // becomes 15000000 ticks, which is 1.5 s.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }

        public static int DiffTimeOfTimeStamp(string timeStamp, int def=1000)
        {
            try
            {
                DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                long lTime = long.Parse(timeStamp + "0000");
                TimeSpan toNow = new TimeSpan(lTime);
                dateTimeStart = dateTimeStart.Add(toNow);
                TimeSpan diff = DateTime.Now - dateTimeStart;
                // A timestamp later than now gives a negative result. If the text fails to parse,
                // the catch returns def instead.
                return (int)diff.TotalMilliseconds;
            }
            catch
            {
                return def;
            }
        }
    }
}
