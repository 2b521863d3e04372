namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecExclusionList : ContrSpecConditionExclusionList
    {
        protected override string TagName
        {
            get { return "EXCLUSION"; }
        }
    }
}
