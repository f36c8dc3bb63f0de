/*
 * Logging entry points named by category (rules, delay, speed control, DNS, errors, event loop and
 * others). As written every method body is empty, so each call returns at once without writing
 * anything. The public DebugLog delegate is not invoked by any of these methods, so assigning it
 * changes nothing here.
 */
using System.Collections.Concurrent;

namespace IPLib
{
    public static class KLog
    {
        private static int number = 0;

        public delegate void DebugDelegate(string content);
        public static DebugDelegate DebugLog = null;

        private static void Input(string content)
        {
        }

        public static void Rules(string content)
        {
        }

        public static void MultiIssued(string content)
        {
        }
        public static void Delay(string content)
        {
        }
        public static void SpeedControl(string content)
        {
        }
        public static void DEBUG(string content)
        {
        }
        public static void DNS(string content)
        {
        }
        public static void XDNS(string content)
        {
        }


        public static void RENRELIX2(byte[] data, uint indexStart)
        {
        }


        public static void RawData(byte[] raw_data)
        {
        }


        public static void Apply(string content)
        {
        }

        public static void ERROR(string content)
        {
        }

        public static void INTERMEDIATE(string content)
        {
        }

        public static void EVENTLOOP(string content)
        {
        }
    }
}
