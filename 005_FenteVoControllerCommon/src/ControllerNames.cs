/*
 * Shared display strings for unused entries and for values without a dimension.
 */
namespace FenteVo.Controller.Common
{
    public static class ControllerNames
    {
        public const string NotUsed = "Not Used";

        public const string EmptyDimension = "";
    }
}
