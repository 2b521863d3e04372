/*
 * Supplies EXCLUSION as the tag name for the shared condition and exclusion list base.
 */
using FenteVo.Cooperation;

namespace FenteVo.Library.EngineControlUnit.ContrSpec
{ 
    public class ContrSpecExclusionList : ContrSpecConditionExclusionList
    {
        #region Properties

        protected override string TagName
        {
            get { return ContrSpecXMLTags.Exclusion; }
        }

        #endregion
    }
}
