/*
 * Condition list whose loader keeps only elements named CONDITION.
 */
namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecConditionList : ContrSpecConditionExclusionList
    {
        protected override string TagName
        {
            get { return "CONDITION"; }
        }
    }
}
