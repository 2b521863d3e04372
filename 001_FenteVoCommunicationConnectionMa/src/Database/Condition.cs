/*
 * Data record for one condition: optional controller, application, branch, software-version range
 * and hardware-version filters, plus an exclusion flag and the condition groups it links back to.
 */
using System.Collections.Generic;

namespace FenteVo.Communication.ConnectionManager.Database
{
    public class Condition
    {
        public int? ControllerIdentifier { get; set; }
        public int? Application { get; set; }
        public int? Branch { get; set; }
        public int? SwVersionMajorFrom { get; set; }
        public int? SwVersionMinorFrom { get; set; }
        public int? SwVersionMajorTo { get; set; }
        public int? SwVersionMinorTo { get; set; }
        public int? HwVersion { get; set; }
        public bool IsExclusion { get; set; }
        public List<ConditionGroup> ConditionGroups { get; set; }
    }
}
