using System.Collections.Generic;
using IPLib;
using Xunit;

namespace bramerio.Tests.Engine
{
    public class RulesTests
    {
        static uint IP(string dot) => Algorithm.IPAddress.ToU32(dot);

        static IPQuintetToken Udp(string dst, ushort port = 9000) => new IPQuintetToken(IP("10.0.0.2"), 5000, IP(dst), port, 17);

        static RulesGroup Group(RulesGroupType type, RulesType rulesType, string tag, string[] apps, params string[] hosts)
        {
            var group = new RulesGroup(type);
            var item = new RulesGroupItem(rulesType, tag);
            item.InsertHosts(apps, hosts);
            group.InsertRulesItem(item);
            return group;
        }

        [Fact]
        public void IPsAreSortedIntoTheirGroupsBlackFirstAndTheRestGoDirect()
        {
            var rules = new RulesManager(new List<IRulesGroup>
            {
                Group(RulesGroupType.BLACK, RulesType.BLACK, "rule-1", new[] { "*" }, "10.9.9.9"),
                Group(RulesGroupType.GAME, RulesType.WHITE, "rule-2", new[] { "*" }, "10.9.0.0-10.9.255.255", "10.8.*.*"),
                Group(RulesGroupType.WHITE, RulesType.WHITE, "rule-3", new[] { "*" }, "10.7.7.7"),
            }, null);

            string tag = "";
            Assert.Equal(RulesGroupType.GAME, rules.Query(Udp("10.9.255.255"), ref tag));
            Assert.Equal("rule-2", tag);
            Assert.Equal(RulesGroupType.GAME, rules.Query(Udp("10.8.1.2")));
            Assert.Equal(RulesGroupType.WHITE, rules.Query(Udp("10.7.7.7")));
            Assert.Equal(RulesGroupType.BLACK, rules.Query(Udp("10.9.9.9")));
            Assert.Equal(RulesGroupType.BLACK, rules.Query(Udp("10.10.0.0"), ref tag));
            Assert.Equal("unknow", tag);
        }

        [Fact]
        public void AnApplicationRuleHoldsOnlyForConnectionsThatApplicationMade()
        {
            var rules = new RulesManager(new List<IRulesGroup>
            {
                Group(RulesGroupType.GAME, RulesType.WHITE, "rule-1", new[] { "Game.exe" }, "*"),
            }, null);

            var ofGame = Udp("20.0.0.1");
            var ofOther = new IPQuintetToken(IP("10.0.0.2"), 5001, IP("20.0.0.1"), 9000, 17);
            var token = rules.ConnectOrListen("game", ofGame);

            Assert.Equal("rule-1", token.Belong);
            Assert.Equal(RulesGroupType.GAME, token.RuleType);
            Assert.Null(rules.ConnectOrListen("browser", ofOther));
            Assert.Equal(RulesGroupType.GAME, rules.Query(new IPQuintetToken(ofGame)));
            Assert.Equal(RulesGroupType.BLACK, rules.Query(ofOther));
        }

        [Fact]
        public void AUdpOnlyRuleLeavesTcpDirect()
        {
            var group = new RulesGroup(RulesGroupType.GAME);
            var item = new RulesGroupItem(RulesType.WHITE, "udp", true);
            item.InsertHosts(new[] { "*" }, new[] { "30.0.0.1" });
            group.InsertRulesItem(item);
            var rules = new RulesManager(new List<IRulesGroup> { group }, null);

            Assert.Equal(RulesGroupType.GAME, rules.Query(Udp("30.0.0.1")));
            Assert.Equal(RulesGroupType.BLACK, rules.Query(new IPQuintetToken(IP("10.0.0.2"), 5000, IP("30.0.0.1"), 443, 6)));
        }

        [Fact]
        public void DomainsMatchWithWildcardsAndTheirDnsAnswersJoinTheRule()
        {
            var game = Group(RulesGroupType.GAME, RulesType.WHITE, "rule-1", new[] { "*" }, "*.game.example", "login.example");
            var rules = new RulesManager(new List<IRulesGroup>
            {
                Group(RulesGroupType.BLACK, RulesType.BLACK, "VPN", new[] { "*" }, "*.google.com"),
                game,
            }, null);

            string tag = "";
            Assert.Equal(RulesGroupType.GAME, rules.QueryDomain("a.b.game.example", ref tag));
            Assert.Equal("rule-1", tag);
            Assert.Equal(RulesGroupType.GAME, rules.QueryDomain("LOGIN.example"));
            Assert.Equal(RulesGroupType.DIRECT, rules.QueryDomain("www.google.com"));
            Assert.Equal(RulesGroupType.GAME, rules.QueryDomain("other.example", ref tag));
            Assert.Equal("unknow", tag);

            Assert.Equal(RulesGroupType.BLACK, rules.Query(Udp("40.0.0.1", 1)));
            Assert.Equal("UNKNOW", rules.ToUpdateDomain("other.example", IP("40.0.0.1")));
            Assert.Contains("rule-1", rules.ToUpdateDomain("a.game.example", IP("40.0.0.1")));
            rules.ToUpdateDomain("a.game.example", "cdn.example");
            rules.ToUpdateDomain("cdn.example", IP("40.0.0.2"));

            Assert.Equal(RulesGroupType.GAME, rules.Query(Udp("40.0.0.1")));
            Assert.Equal(RulesGroupType.GAME, rules.Query(Udp("40.0.0.2")));
        }

        [Fact]
        public void ChinaSegmentsAreTurnedIntoRanges()
        {
            Assert.Equal("1.2.3.0-1.2.3.255", IPSegmentHelpers.Convert("1.2.3.4", "255.255.255.0"));
            Assert.All(IPSegmentHelpers.GetIPSegment(), segment => Assert.True(VerifyManager.LegelIPSegment(segment)));
        }
    }
}
