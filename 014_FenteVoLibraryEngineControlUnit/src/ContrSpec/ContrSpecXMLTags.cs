/*
 * Element names matched by exact, case-sensitive comparison, so documents must use these uppercase
 * forms, unlike the lowercase attribute names.
 */
namespace FenteVo.Library.EngineControlUnit.ContrSpec
{
    public class ContrSpecXMLTags
    {
        public const string ContrSpecs = "CONTRSPECS";
        public const string ContrSpec = "CONTRSPEC";
        public const string Controller = "CONTROLLER";
        public const string Condition = "CONDITION";
        public const string Branch = "BRANCH";
        public const string Exclusion = "EXCLUSION";
    }
}
