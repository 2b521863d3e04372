/*
 * Holds string constants used as prefixes or format patterns for building text codes.
 */
namespace FenteVo.ExternalUserTexts
{
    public class UserTextPrefix
    {
        public const string Group = "cogrp";
        public const string CommObj = "co";
        /// <summary>
        /// This is a format pattern with two placeholders; for example, string.Format(StrList, 7,
        /// 2) gives strlst_7_2.
        /// </summary>
        public const string StrList = "strlst_{0}_{1}"; // strlst_(commobjuniqueid)_(number)
        public const string LogicalInput = "li";
        public const string LogicalInputNameInController = "lic";
        public const string LogicalInputDescription = "lid";
        public const string LogicalOutput = "lo";
        public const string LogicalOutputNameInController = "loc";
        public const string LogicalOutputDescription = "lod";
        public const string Input = "in";
        public const string Output = "out";
        public const string ControllerId = "cid";
        public const string Branch = "br";
        public const string UserCurve = "urc";
        public const string FixedCurve = "fxc";
        public const string HistoryReason = "hir";
        public const string HistoryType = "hit";
        public const string HistoryActive = "hia";
        public const string HistoryNotConfirmed = "hnc";
        public const string HistoryColumn = "hic";
        /// <summary>
        /// Unlike StrList, this is a plain prefix, and the trailing comment shows the shape of
        /// codes built from it.
        /// </summary>
        public const string CommObjDim = "codim"; // codim_(commobjuniqueid)_G
    }
}
