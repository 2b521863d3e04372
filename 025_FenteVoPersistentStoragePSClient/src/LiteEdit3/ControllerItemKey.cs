/*
 * Immutable grouping key of controller type, application type and branch; it defines no Equals of
 * its own, so it compares all three fields by value.
 */
namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public struct ControllerItemKey
    {
        public readonly byte ControllerType;
        public readonly int ApplicationType;
        public readonly int ApplicationBranch;

        public ControllerItemKey(byte controllerType, int applicationType, int applicationBranch)
        {
            ControllerType = controllerType;
            ApplicationType = applicationType;
            ApplicationBranch = applicationBranch;
        }
    }
}
