using System;

namespace IPLib
{
    /// <summary>
    /// 具有规则组的所有操作
    /// </summary>
    public interface IRulesGroup
    {
        /// <summary>
        /// 规则组的类型
        /// </summary>
        RulesGroupType Type { get; }

        /// <summary>
        /// 查询IP地址
        /// </summary>
        /// <param name="ipQuintet"></param>
        /// <returns></returns>
        IPConnectToken QueryIPAddress(IPQuintetToken ipQuintet);

        /// <summary>
        /// 查询域名的归属
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        bool QueryDomain(string domain, ref string tag);

        /// <summary>
        /// 进行进程操作
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="ipQuintet"></param>
        /// <returns></returns>
        IPConnectToken ConnectOrListen(string applicationName, IPQuintetToken ipQuintet);

        /// <summary>
        /// 更新规则
        /// </summary>
        /// <param name="domain"></param>
        string ToUpdateDomain(string domain, string cname);

        /// <summary>
        /// This overload takes the address as uint instead of a CNAME string. The argument type
        /// picks the overload, so an address passed as a string goes to the CNAME version.
        /// </summary>
        string ToUpdateDomain(string domain, uint addr);

        /// <summary>
        /// 添加一条规则
        /// </summary>
        /// <param name="item"></param>
        void InsertRulesItem(RulesGroupItem item);
    }
}
