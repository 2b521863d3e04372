/*
 * Read-only data holders for a controller family: a display name, image bytes, and specs that pair
 * one controller type and application branch with its application types.
 */
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ControllerFamily
    {
        public string Name { get; private set; }

        public byte[] ImageData { get; private set; }

        public ControllerFamilySpecs Specs { get; private set; }

        public ControllerFamily(string name, byte[] imageData, ControllerFamilySpecs specs)
        {
            Name = name;
            ImageData = imageData;
            Specs = specs;
        }
    }

    public class ControllerFamilySpecs
    {
        public byte ControllerType { get; private set; }
        public int ApplicationBranch { get; private set; }
        public List<int> Applications { get; private set; }

        public ControllerFamilySpecs(byte controllerType, int applicationBranch, List<int> applications)
        {
            ControllerType = controllerType;
            ApplicationBranch = applicationBranch;
            // A null list becomes an empty one, so Applications is never null and callers can
            // enumerate it without checking.
            Applications = applications??new List<int>();
        }
    }
}
