/*
 * Decodes DNS names from raw packet bytes and keeps two kinds of rule lookup structures.
 * ReadDNSName walks length-prefixed labels and follows compression pointers. It returns the dotted
 * name and the number of bytes the encoded name spans at the offset it was read from. DomainsTree
 * holds three label tries (white, black, DNS) keyed from the last label inward, where "*" makes a
 * node match everything beneath it. IPAddressTree holds three segment trees over the 32-bit IPv4
 * space (white, black, China). A node is flagged once its whole range is covered, so a query walks
 * from the root and stops at the first flagged node. RulesType picks the tree for every Insert and
 * Query.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace IPLib
{
    /// <summary>
    /// Name is the decoded dotted name. length is the count of bytes the encoded name occupies
    /// starting at the offset passed to ReadDNSName.
    /// </summary>
    internal class DNSName
    {
        public UInt32 length = 0;
        public String Name = "";
    }

    internal class DNSHelper
    {
        /// <summary>
        /// buff is the packet and ip_end the exclusive end of valid data. offset is where the name
        /// starts. base_t is added to the 14-bit offset of a compression pointer to get a buffer
        /// index.
        /// </summary>
        public static DNSName ReadDNSName(Byte[] buff, UInt32 ip_end, UInt32 offset, UInt32 base_t)
        {
            UInt32 dns = offset;
            // flags becomes 1 at the first compression pointer. From then on, bytes read at the
            // jump target no longer count toward the span at offset.
            var flags = 0;

            UInt32 length = 0;

            // realLength freezes the span at the first pointer: the label bytes counted so far
            // plus the two pointer bytes.
            UInt32 realLength = 0;

            //当前这段名字的起点，压缩指针只能指向它之前
            UInt32 start = offset;

            DNSName name = new DNSName();

            //可读取的数据边界
            UInt32 end = Math.Min(ip_end, (UInt32)buff.Length);

            // Each pass either follows one pointer and then reads one label, or reads one label in
            // place. The loop ends on a zero length byte, on a bounds failure or on a pointer that
            // does not go backward.
            while (true)
            {
                //UDP指针 + 1 == UDP接受到的数据长度
                if (dns + 1 == ip_end)
                {
                    // Only one byte is left before ip_end, so it is taken as the terminating zero.
                    // It is counted without being read, and decoding stops.
                    dns++;
                    ++length;
                    break;
                }

                //越界检查
                if ((UInt64)dns + 1 >= end)
                {
                    // Fewer than two readable bytes remain for the 16-bit read, so the name keeps
                    // only the labels gathered so far.
                    break;
                }

                //读取值高位
                var value = BytesHelper.ReadUInt16(buff, dns, true);

                //标记
                dns += 2;

                // A value with both top bits set is a compression pointer, and its low 14 bits
                // give the target offset.
                if ((value & 0xC000) == 0xC000)
                {
                    //1100 0000 0000 0000
                    if (flags == 0)
                    {
                        // Example: the label "www" counts 1 length byte plus 3 characters, giving
                        // 4. A pointer right after it sets realLength to 2 + 4 = 6.
                        realLength = 2 + length;
                        flags = 1;
                    }

                    // Example: the value 0xC00C masks to offset 12, so with base_t 0 decoding
                    // continues at buff[12].
                    UInt32 newDNS = (UInt32)((value & 0x3FFF) + base_t);

                    //防卡死
                    if (newDNS >= start || newDNS >= ip_end)
                    {
                        // A pointer must land strictly before the start of the current segment and
                        // before ip_end. Otherwise decoding stops, so a pointer to itself or
                        // forward cannot loop.
                        break;
                    }

                    dns = ((UInt32)(value & 0x3FFF) + base_t);
                    // start drops with every jump, so a chain of pointers strictly decreases and
                    // must end.
                    start = dns;

                }
                else
                {
                    // This is not a pointer, so step back and let the first of the two bytes be
                    // read as a label length.
                    dns -= 2;
                }

                //读取下一个字节
                var labelLength = buff[dns];

                //标记 dns区DOMAIN的长度
                dns++;

                //计入长度字节
                ++length;

                //解析完成
                if (labelLength == 0)
                {
                    // A zero length byte ends the name. It has already been counted in length.
                    break;
                }

                //越界检查
                if ((UInt64)dns + labelLength > end)
                {
                    // The label would run past the readable data, so decoding stops with the
                    // labels read so far.
                    break;
                }

                //计算长度
                length += labelLength;

                //读取DNS Name
                string s = System.Text.Encoding.ASCII.GetString(buff, (int)dns, labelLength);

                if (String.IsNullOrWhiteSpace(name.Name))
                {
                    name.Name = s;
                }
                else
                {
                    name.Name += "." + s;
                }

                //标记
                dns += labelLength;
            }

            if (flags == 0)
            {
                name.length = length;
            }
            else
            {
                // With a pointer, only the bytes up to and including the first pointer belong to
                // the span at offset, because later labels sit elsewhere in the message.
                name.length = realLength;
            }

            return name;
        }
    }

    /// <summary>
    /// 域名树
    /// </summary>
    public class DomainsTree
    {
        /// <summary>
        /// 域名节点
        /// </summary>
        private class DomainsTreeNode
        {
            /// <summary>
            /// 是否通配符
            /// </summary>
            private Boolean IsWildacrdCharacter { get; set; }

            /// <summary>
            /// 是否最后一个节点
            /// </summary>
            private Boolean IsEnd { get; set; }

            /// <summary>
            /// 子节点
            /// </summary>
            private Dictionary<String, DomainsTreeNode> Children { get; set; }

            /// <summary>
            /// 节点
            /// </summary>
            public DomainsTreeNode()
            {
                IsWildacrdCharacter = false;
                IsEnd = false;
                Children = new Dictionary<String, DomainsTreeNode>();
            }

            /// <summary>
            /// 插入数据
            /// </summary>
            /// <param name="value"></param>
            public void Insert(String value)
            {
                // Rules are trimmed, lowercased and split on dots, then inserted from the last
                // label. "*.example.com" goes into the trie as com, then example, and then marks
                // the example node as a wildcard.
                var chunks = value.Trim().ToLowerInvariant().Split('.');
                if (chunks.Length == 0)
                    return;
                Insert(this, chunks, chunks.Length - 1);
            }

            /// <summary>
            /// 查询数据
            /// 白名单：true表示
            /// 黑名单：false表示
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public Boolean Query(String value)
            {
                // The query is normalized the same way as insertion, so matching ignores case and
                // surrounding whitespace.
                var chunks = value.Trim().ToLowerInvariant().Split('.');
                if (chunks.Length == 0)
                    return false;
                return Query(this, chunks, chunks.Length - 1);
            }

            /// <summary>
            /// 插入数据
            /// </summary>
            /// <param name="node"></param>
            /// <param name="chunks"></param>
            /// <param name="index"></param>
            private static void Insert(DomainsTreeNode node, String[] chunks, Int32 index)
            {
                // All labels have been placed, so this node ends a complete entry.
                if ((index < 0) || (index >= chunks.Length))
                {
                    node.IsEnd = true;
                    return;
                }

                // A wildcard node already matches everything below it, so a longer rule under it
                // adds nothing.
                if (node.IsWildacrdCharacter)
                {
                    //匹配到全部的情况下忽略
                    return;
                }

                // "*" marks the current node as matching any remaining labels, and labels left of
                // it are ignored, so "a.*.com" acts like "*.com". Query checks the wildcard before
                // the index, so with "*.com" stored both "a.com" and "com" return true.
                if (chunks[index] == "*")
                {
                    node.IsWildacrdCharacter = true;
                    return;
                }

                // Child nodes are created only as rules need them, one per distinct lowercased
                // label.
                if (!node.Children.ContainsKey(chunks[index]))
                {
                    node.Children.Add(chunks[index], new DomainsTreeNode());
                }

                Insert(node.Children[chunks[index]], chunks, index - 1);
            }

            /// <summary>
            /// 查询数据
            /// 白名单：true表示
            /// 黑名单：false表示
            /// </summary>
            /// <param name="node"></param>
            /// <param name="chunks"></param>
            /// <param name="index"></param>
            /// <returns></returns>
            private static Boolean Query(DomainsTreeNode node, String[] chunks, Int32 index)
            {
                //最先检查通配符
                if (node.IsWildacrdCharacter)
                    return true;

                //没有匹配到
                if (index < 0 && (!node.IsEnd))
                    return false;

                //匹配成功
                if (index < 0 && node.IsEnd)
                    return true;

                //检查子节点
                if (!node.Children.ContainsKey(chunks[index]))
                    return false;

                return Query(node.Children[chunks[index]], chunks, index - 1);
            }
        }

        /// <summary>
        /// 根节点
        /// </summary>
        private DomainsTreeNode WhiteTreeRoot { get; set; }

        /// <summary>
        /// 根节点
        /// </summary>
        private DomainsTreeNode BlackTreeRoot { get; set; }
         
        /// <summary>
        /// 根节点
        /// </summary>
        private DomainsTreeNode DnsTreeRoot { get; set; }
        
        /// <summary>
        /// 构造
        /// </summary>
        public DomainsTree()
        {
            // The three tries are independent. A rule inserted into one is never seen by a query
            // on another.
            WhiteTreeRoot = new DomainsTreeNode();
            BlackTreeRoot = new DomainsTreeNode();
            DnsTreeRoot = new DomainsTreeNode();
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="value"></param>
        public void Insert(String value, RulesType type)
        {
            // Types other than WHITE, BLACK and DNS are ignored on insert.
            if (type == RulesType.WHITE)
            {
                WhiteTreeRoot.Insert(value);
            }
            else if (type == RulesType.BLACK)
            {
                BlackTreeRoot.Insert(value);
            }
            else if (type == RulesType.DNS)
            {
                DnsTreeRoot.Insert(value);
            }
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        public Boolean Query(String value, RulesType type)
        {
            //检测白名单
            if (type == RulesType.WHITE)
            {
                return WhiteTreeRoot.Query(value);
            }
            else if (type == RulesType.BLACK)
            {
                return BlackTreeRoot.Query(value);
            }
            else
            {
                // Any type other than WHITE or BLACK is looked up in the DNS trie.
                return DnsTreeRoot.Query(value);
            }
        }
    }

    /// <summary>
    /// IP地址树
    /// 使用线段设计
    /// 注意存储段是[0 - 4294967295]
    /// 注意查询段是[0 - 4294967295]
    /// </summary>
    public class IPAddressTree
    {
        /// <summary>
        /// IP地址段
        /// </summary>
        private class IPAddressTreeNode
        {
            /// <summary>
            /// 左边点位
            /// </summary>
            private UInt64 LeftValue { get; set; }

            /// <summary>
            /// 右边点位
            /// </summary>
            private UInt64 RightValue { get; set; }

            /// <summary>
            /// 中间值
            /// </summary>
            private UInt64 MidValue { get; set; }

            /// <summary>
            /// 左节点
            /// </summary>
            public IPAddressTreeNode LeftChild { get; set; }

            /// <summary>
            /// 右节点
            /// </summary>
            public IPAddressTreeNode RightChild { get; set; }

            /// <summary>
            /// 区间状态
            /// false表示区间未修改过
            /// </summary>
            private Boolean State { get; set; }

            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="leftValue"></param>
            /// <param name="rightValue"></param>
            public IPAddressTreeNode(UInt64 leftValue, UInt64 rightValue)
            {
                // The node covers the closed range [LeftValue, RightValue]. The left child takes
                // up to MidValue and the right child starts at MidValue + 1. The root [0,
                // 4294967295] splits at 2147483647.
                LeftValue = leftValue;
                RightValue = rightValue;
                // The values are UInt64, so LeftValue + RightValue cannot overflow even at the top
                // of the 32-bit range.
                MidValue = (LeftValue + RightValue) / 2;
                // State stays false until the node's whole range has been inserted, directly or
                // through both children.
                State = false;
            }

            /// <summary>
            /// 插入数据
            /// </summary>
            /// <param name="startAddress"></param>
            /// <param name="endAddress"></param>
            public void Insert(String startAddress, String endAddress)
            {
                UInt64 leftValue = IPv4.Dot2Int(startAddress);
                UInt64 rightValue = IPv4.Dot2Int(endAddress);
                // A reversed range, with the start above the end, is dropped without error.
                if (leftValue > rightValue)
                {
                    return;
                }

                Insert(this, leftValue, rightValue);
            }

            /// <summary>
            /// 插入数据
            /// </summary>
            /// <param name="value"></param> 
            public void Insert(UInt32 value)
            {
                // A single address is inserted as a one-element range.
                Insert(this, (UInt64)value, (UInt64)value);
            }

            /// <summary>
            /// 查询数据
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public Boolean Query(String value)
            {
                UInt64 tempa = IPv4.Dot2Int(value);
                return Query(this, tempa);
            }

            /// <summary>
            /// 查询数据
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public Boolean Query(UInt32 value)
            {
                return Query(this, (UInt64)value);
            }

            /// <summary>
            /// 插入数据
            /// 使用区间状态压缩法
            /// </summary>
            /// <param name="node"></param>
            /// <param name="leftValue"></param>
            /// <param name="rightValue"></param>
            private static void Insert(IPAddressTreeNode node, UInt64 leftValue, UInt64 rightValue)
            {
                // The range is already fully covered, so nothing below needs changing.
                if (node.State == true)
                {
                    return;
                }

                // The inserted range equals this node's range exactly, so the node is marked and
                // no children are created. This keeps wide or aligned ranges to a single node.
                if (leftValue == node.LeftValue && rightValue == node.RightValue)
                {
                    node.State = true;
                    return;
                }

                // A single-address leaf reached by the recursion lies inside the inserted range,
                // so it is covered outright.
                if (node.LeftValue == node.RightValue)
                {
                    node.State = true;
                    return;
                }

                //两个子节点
                if (node.LeftChild == null)
                {
                    // Both children are created together, so each node has either none or both,
                    // and the State check below can read both.
                    node.LeftChild = new IPAddressTreeNode(node.LeftValue, node.MidValue);
                }

                if (node.RightChild == null)
                {
                    node.RightChild = new IPAddressTreeNode(node.MidValue + 1, node.RightValue);
                }

                if (rightValue <= node.MidValue)
                {
                    Insert(node.LeftChild, leftValue, rightValue);
                }
                else if (leftValue > node.MidValue)
                {
                    Insert(node.RightChild, leftValue, rightValue);
                }
                else
                {
                    Insert(node.LeftChild, leftValue, node.MidValue);
                    Insert(node.RightChild, node.MidValue + 1, rightValue);
                }

                //计算是否为True
                if (node.LeftChild.State && node.RightChild.State)
                {
                    // Once both halves are covered the parent is flagged, so adjacent inserts
                    // merge upward and queries stop earlier.
                    node.State = true;
                }
            }

            /// <summary>
            /// 查询数据
            /// </summary>
            /// <param name="node"></param>
            /// <param name="value"></param>
            /// <returns></returns>
            private static Boolean Query(IPAddressTreeNode node, UInt64 value)
            {
                while (node != null)
                {
                    //命中直接返回
                    if (node.State == true)
                    {
                        return true;
                    }

                    // An uncovered single-address leaf has no children to visit.
                    if (node.LeftValue == node.RightValue)
                    {
                        break;
                    }

                    if (value <= node.MidValue)
                    {
                        node = node.LeftChild;
                    }
                    else
                    {
                        node = node.RightChild;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// 根节点
        /// </summary>
        private IPAddressTreeNode WhiteTreeRoot { get; set; }

        /// <summary>
        /// 根节点
        /// </summary>
        private IPAddressTreeNode BlackTreeRoot { get; set; }

        /// <summary>
        /// 根节点
        /// </summary>
        private IPAddressTreeNode ChinaTreeRoot { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public IPAddressTree()
        {
            // Each tree spans the full IPv4 space, [0, UInt32.MaxValue].
            WhiteTreeRoot = new IPAddressTreeNode(0, UInt32.MaxValue);
            BlackTreeRoot = new IPAddressTreeNode(0, UInt32.MaxValue);
            ChinaTreeRoot = new IPAddressTreeNode(0, UInt32.MaxValue);
        }

        /// <summary>
        /// 插入数据
        /// 支持用“-”分割的两个IP地址来表示区间段
        /// </summary>
        /// <param name="value"></param>
        public void Insert(String value, RulesType type)
        {
            // Accepted forms are a range "a-b" (also split on ',' or '|'), a single address, or a
            // single pattern containing '*'.
            value = value.Trim();

            var arr = value.Split('-', ',', '|');
            if (arr.Length == 2)
            {
                // Both ends must parse as addresses, otherwise the rule is skipped without
                // logging.
                if (!IPAddress.TryParse(arr[0], out IPAddress temp))
                {
                    return;
                }

                if (!IPAddress.TryParse(arr[1], out IPAddress temp2))
                {
                    return;
                }

                // Any type other than WHITE or BLACK goes to the China tree. The same routing
                // applies to every Insert and Query below.
                if (type == RulesType.WHITE)
                {
                    WhiteTreeRoot.Insert(arr[0], arr[1]);
                }
                else if (type == RulesType.BLACK)
                {
                    BlackTreeRoot.Insert(arr[0], arr[1]);
                }
                else
                {
                    ChinaTreeRoot.Insert(arr[0], arr[1]);
                }
            }
            else if (arr.Length == 1)
            {
                //需要先处理内部的*
                if (value.IndexOf('*') >= 0)
                {
                    Insert(value.Replace("*", "0") + "-" + value.Replace("*", "255"), type);
                    return;
                }

                if (IPAddress.TryParse(value, out IPAddress temp))
                {
                    if (type == RulesType.WHITE)
                    {
                        // A single address is stored as a range whose start and end are the same
                        // address.
                        WhiteTreeRoot.Insert(value, value);
                    }
                    else if (type == RulesType.BLACK)
                    {
                        BlackTreeRoot.Insert(value, value);
                    }
                    else
                    {
                        ChinaTreeRoot.Insert(value, value);
                    }
                }
                else
                {
                    // A single value that neither contains '*' nor parses as an address is logged
                    // and skipped.
                    KLog.ERROR("[ERROR] 非法IP段规则：" + value);
                }
            }
            else
            {
                // Three or more parts, such as "a-b-c", are logged as an invalid rule.
                KLog.ERROR("[ERROR] 非法IP段规则：" + value);
            }
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="value"></param>
        public void Insert(UInt32 value, RulesType type)
        {
            // The numeric overload bypasses parsing and inserts the 32-bit value directly.
            if (type == RulesType.WHITE)
            {
                WhiteTreeRoot.Insert(value);
                return;
            }
            else if (type == RulesType.BLACK)
            {
                BlackTreeRoot.Insert(value);
                return;
            }
            else
            {
                ChinaTreeRoot.Insert(value);
                return;
            }
        }

        /// <summary>
        /// 查询数据 使用区间状态压缩法
        /// true表示内用外
        /// false表示外用内
        /// </summary>
        /// <returns></returns>
        public Boolean Query(String value, RulesType type)
        {
            //检测白名单
            if (type == RulesType.WHITE)
            {
                // True means the address lies inside some range inserted into the chosen tree.
                return WhiteTreeRoot.Query(value);
            }
            else if (type == RulesType.BLACK)
            {
                return BlackTreeRoot.Query(value);
            }
            else
            {
                return ChinaTreeRoot.Query(value);
            }
        }

        /// <summary>
        /// 查询数据 使用区间状态压缩法
        /// true表示内用外
        /// false表示外用内
        /// </summary>
        /// <returns></returns>
        public Boolean Query(UInt32 value, RulesType type)
        {
            //检测白名单
            if (type == RulesType.WHITE)
            {
                return WhiteTreeRoot.Query(value);
            }
            else if (type == RulesType.BLACK)
            {
                return BlackTreeRoot.Query(value);
            }
            else
            {
                return ChinaTreeRoot.Query(value);
            }
        }
    }
}
