namespace IPLib
{
    /// <summary>
    /// 命中规则的连接
    /// </summary>
    public class IPConnectToken
    {
        public IPQuintetToken IPQuintet { get; set; }

        public string ApplicationName { get; set; }

        /// <summary>
        /// 规则组类型
        /// </summary>
        public RulesGroupType RuleType { get; set; }

        /// <summary>
        /// 命中的规则名
        /// </summary>
        public string Belong { get; set; }

        public IPConnectToken(IPQuintetToken ipQuintet, string applicationName, RulesGroupType ruleType, string belong)
        {
            IPQuintet = ipQuintet;
            ApplicationName = applicationName;
            RuleType = ruleType;
            Belong = belong;
        }
    }
}
