/*
 * Holds one combination of controller type, application type and branch together with its items.
 * When no name is given, the name is the three numbers joined by hyphens.
 */
using FenteVo.PersistentStorageModules.Dto;
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ControllerItem<T> where T : ControllerIdDto
    {
        public string Name { get; set; }
        public byte ControllerType { get; set; }
        public int ApplicationType { get; set; }
        public int ApplicationBranch { get; set; }
        public List<T> Items { get; set; }

        public ControllerItem(byte controllerType, int applicationType, int applicationBranch, List<T> items, string name = null)
        {
            ControllerType = controllerType;
            ApplicationType = applicationType;
            ApplicationBranch = applicationBranch;
            Items = items;
            // Example: type 5, application 12, branch 0 with no name gives "5-12-0".
            Name = name ?? CreateName(controllerType, applicationType, applicationBranch);
        }

        private string CreateName(byte controllerType, int applicationType, int applicationBranch)
        {
            return string.Format("{0}-{1}-{2}", controllerType, applicationType, applicationBranch);
        }
    }
}
