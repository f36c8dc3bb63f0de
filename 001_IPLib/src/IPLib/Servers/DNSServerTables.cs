/*
 * Remembers, per DNS transaction ID, the server address a query was first sent to, so one later
 * lookup can recover it; DnsFliterService stores entries here before redirecting a query.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IPLib
{
    public class DNSServerTables
    {
        private ConcurrentDictionary<ushort, uint> TransactionIDs { get; set; }

        public DNSServerTables()
        {
            TransactionIDs = new ConcurrentDictionary<ushort, uint>();
        }

        public void Storage(ushort transactionID, uint server)
        {
            if (TransactionIDs.ContainsKey(transactionID))
            {
                TransactionIDs[transactionID] = server;
                return;
            }

            TransactionIDs.TryAdd(transactionID, server);
        }

        /// <summary>
        /// Removes the entry as it reads it, so a second Extract of the same ID returns 0. 0 also
        /// comes back for an unknown ID, or when another thread removed the entry between the check
        /// and TryRemove.
        /// </summary>
        public uint Extract(ushort transactionID)
        {
            if (!TransactionIDs.ContainsKey(transactionID))
            {
                return 0;
            }

            if (!TransactionIDs.TryRemove(transactionID, out uint server))
            {
                return 0;
            }

            return server;
        }
    }
}
