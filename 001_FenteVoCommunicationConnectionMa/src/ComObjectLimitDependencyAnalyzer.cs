/*
 * Finds the parameters and values of a configuration whose low or high limit refers to one of the
 * given objects. It then returns their numbers, so a change to a limit object can be traced to the
 * objects it bounds. The given objects are first copied into a HashSet, which makes each lookup
 * cheap.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;

namespace FenteVo.Communication.ConnectionManager
{
    internal class ComObjectLimitDependencyAnalyzer
    {
        internal IEnumerable<CommunicationObject> GetObjectsWhereLimitsAreApplied(
            IConfigurationTerminal configuration,
            IEnumerable<CommunicationObject> limitObjects)
        {
            var limitObjectsAsSet = new HashSet<CommunicationObject>(limitObjects);

            // Parameters come before values, and the result is lazy, so the configuration is
            // scanned again each time the sequence is enumerated.
            return from comObject in configuration.ParametersDescription.Cast<IComObjectDescription>()
                                .Concat(configuration.ValuesDescription)
                where AreLimitsApplied(limitObjectsAsSet, comObject)
                select (CommunicationObject)comObject.Number;
        }

        private static bool AreLimitsApplied(ICollection<CommunicationObject> limitObjects, IComObjectLimits objectToCheck)
        {
            return limitObjects.Contains(objectToCheck.LowLimit?.ComObject?.Number)
                   || limitObjects.Contains(objectToCheck.HighLimit?.ComObject?.Number);
        }
    }
}
