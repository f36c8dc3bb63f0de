/*
 * Keeps shared traffic statistics for the whole process. AddRequest and AddResponse count packets
 * and bytes into two separate dictionaries, keyed by a token whose source address and port are
 * zeroed. AddApplication stores an application name for a key, and Clear empties every collection.
 * A name reaches an entry's tag only if it was added before that key's first packet, because only
 * the code that creates an entry reads ApplicationDictionary. Nothing here adds to DnsQueue; Clear
 * only drains it.
 */
using System;
using System.Collections.Concurrent;
using static IPLib.Algorithm;

namespace IPLib
{
    public static class DebuguploadHelper
    {
        public static ConcurrentQueue<DnsItemModel> DnsQueue { get; set; } = new ConcurrentQueue<DnsItemModel>();

        /// <summary>
        /// Maps a source-less token to a lower-cased application name; the first name stored for a
        /// key is kept.
        /// </summary>
        public static ConcurrentDictionary<IPQuintetToken, string> ApplicationDictionary { get; set; } = new ConcurrentDictionary<IPQuintetToken, string>();

        public static ConcurrentDictionary<IPQuintetToken, IPItemModel> RequestDictionary { get; set; } = new ConcurrentDictionary<IPQuintetToken, IPItemModel>();

        public static ConcurrentDictionary<IPQuintetToken, IPItemModel> ResponseDictionary { get; set; } = new ConcurrentDictionary<IPQuintetToken, IPItemModel>();

        public static void AddRequest(IPQuintetToken iPQuintetToken, int ipLen, RulesGroupType type, string tag)
        {
            // Zeroing the source fields lets packets to the same destination, port and protocol
            // share one key whatever local endpoint sent them.
            iPQuintetToken.SrcIP = 0;
            iPQuintetToken.SrcPort = 0;

            if (!RequestDictionary.ContainsKey(iPQuintetToken))
            {
                // IsProxy is true for any rules group type other than the enum's default (zero)
                // value, and Type holds that value's text.
                IPItemModel iPItemModel = new IPItemModel()
                {
                    IP = IPAddress.ToDot(iPQuintetToken.DstIP),
                    Protocol = IPAddress.ToProtocol(iPQuintetToken.Protocol),
                    Port = iPQuintetToken.DstPort,
                    Type = $"{type}",
                    IsProxy = (type == default(RulesGroupType) ? false : true),
                    PacketCount = 1,
                    PacketBytes = ipLen
                };

                if (!string.IsNullOrWhiteSpace(tag))
                {
                    iPItemModel.Tag = $"# {tag} #";
                }

                // With tag "web" and name "app" this gives "# web # app"; with no tag the result
                // is " app", with a leading space.
                if (ApplicationDictionary.ContainsKey(iPQuintetToken))
                {
                    iPItemModel.Tag = $"{iPItemModel.Tag} {ApplicationDictionary[iPQuintetToken]}";
                }

                RequestDictionary.TryAdd(iPQuintetToken, iPItemModel);
            }
            else
            {
                // IPItemModel is a class, so the counters and tag changed below update the stored
                // entry in place.
                IPItemModel iPItemModel = RequestDictionary[iPQuintetToken];
                iPItemModel.PacketCount += 1;
                iPItemModel.PacketBytes += ipLen;

                // A hash mark shows a tag is already set, so later tags are ignored; a null or
                // unmarked tag gets the new one in front, turning " app" with tag "web" into "#
                // web # app".
                if (iPItemModel.Tag?.Contains("#") != true && !string.IsNullOrWhiteSpace(tag))
                {
                    iPItemModel.Tag = $"# {tag} #{iPItemModel.Tag}";
                }

                // Refreshes the time on each repeated packet, while a new entry keeps its
                // constructor's time.
                iPItemModel.UpdateTimestamp();
            }
        }

        /// <summary>
        /// Works like AddRequest but counts into ResponseDictionary; IP and Port still come from
        /// the token's destination fields.
        /// </summary>
        public static void AddResponse(IPQuintetToken iPQuintetToken, int ipLen, RulesGroupType type, string tag)
        {
            iPQuintetToken.SrcIP = 0;
            iPQuintetToken.SrcPort = 0;

            if (!ResponseDictionary.ContainsKey(iPQuintetToken))
            {
                IPItemModel iPItemModel = new IPItemModel()
                {
                    IP = IPAddress.ToDot(iPQuintetToken.DstIP),
                    Protocol = IPAddress.ToProtocol(iPQuintetToken.Protocol),
                    Port = iPQuintetToken.DstPort,
                    Type = $"{type}",
                    IsProxy = (type == default(RulesGroupType) ? false : true),
                    PacketCount = 1,
                    PacketBytes = ipLen
                };

                if (!string.IsNullOrWhiteSpace(tag))
                {
                    iPItemModel.Tag = $"# {tag} #";
                }

                if (ApplicationDictionary.ContainsKey(iPQuintetToken))
                {
                    iPItemModel.Tag = $"{iPItemModel.Tag} {ApplicationDictionary[iPQuintetToken]}";
                }

                ResponseDictionary.TryAdd(iPQuintetToken, iPItemModel);
            }
            else
            {
                IPItemModel iPItemModel = ResponseDictionary[iPQuintetToken];
                iPItemModel.PacketCount += 1;
                iPItemModel.PacketBytes += ipLen;

                if (iPItemModel.Tag?.Contains("#") != true && !string.IsNullOrWhiteSpace(tag))
                {
                    iPItemModel.Tag = $"# {tag} #{iPItemModel.Tag}";
                }

                iPItemModel.UpdateTimestamp();
            }
        }

        public static void AddApplication(IPQuintetToken iPQuintetToken, string apply)
        {
            iPQuintetToken.SrcIP = 0;
            iPQuintetToken.SrcPort = 0;

            // Only the first name per key is stored; a null apply throws on ToLower when the key
            // is new.
            if (!ApplicationDictionary.ContainsKey(iPQuintetToken))
            {
                ApplicationDictionary.TryAdd(iPQuintetToken, apply.ToLower());
            }
        }

        public static void Clear()
        {
            // Any exception while clearing is swallowed, so collections after the failing step can
            // stay filled.
            try
            {
                // Drains the queue one item at a time and stops early if a dequeue fails.
                while (DnsQueue.Count > 0)
                {
                    if (!DnsQueue.TryDequeue(out DnsItemModel _))
                    {
                        break;
                    }
                }

                ApplicationDictionary.Clear();
                RequestDictionary.Clear();
                ResponseDictionary.Clear();
            }
            catch
            {
            }
        }
    }
}
