/*
 * Named, commented group of conditions; each condition can itself reference groups.
 */
using System.Collections.Generic;

namespace FenteVo.Communication.ConnectionManager.Database
{
    public class ConditionGroup
    {
        public string Name { get; set; }
        public string Comment { get; set; }

        public List<Condition> Conditions { get; set; }
    }
}
