/*
 * Keeps an application whitelist as lower-cased names, plus the connection quintets recorded for
 * those names, and answers whether a quintet belongs to a whitelisted application.
 */
using System.Collections.Generic;

namespace IPLib
{
    public class ApplyTables
    {
        private HashSet<string> Applications { get; set; }

        private HashSet<IPQuintetToken> IPQuintetTokenSet { get; set; }

        public ApplyTables()
        {
            Applications = new HashSet<string>();
            IPQuintetTokenSet = new HashSet<IPQuintetToken>();
        }

        public void AdditionApplication(string applicationName)
        {
            Applications.Add(applicationName.ToLower());
        }

        /// <summary>
        /// An empty name set means there is no whitelist, so every quintet passes; otherwise only
        /// quintets added through AdditionApplicationMapping pass.
        /// </summary>
        public bool QueryApplicationMapping(IPQuintetToken ipQuintet)
        {
            if (Applications.Count == 0)
            {
                return true;
            }

            if (!IPQuintetTokenSet.Contains(ipQuintet))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A mapping is kept only if its name was added first, compared case-insensitively through
        /// ToLower; mappings for unknown names are dropped, so names must be added before their
        /// mappings.
        /// </summary>
        public void AdditionApplicationMapping(string applicationName, IPQuintetToken ipQuintet)
        {
            if (Applications.Contains(applicationName.ToLower()))
            {
                IPQuintetTokenSet.Add(ipQuintet);
            }
        }
    }
}
