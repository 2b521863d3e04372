/*
 * Keys for looking up curve editor texts from an external text source. Each value is the lookup
 * key, and most values match their constant name.
 */
using System;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
	internal static class ExternalTextCodes
	{
		#region Public member constants

		/// <summary>
		/// Import and export dialog filters are separate keys, so their file type lists can differ.
		/// </summary>
		public const String curveEditImportFileDialogFilter = "curveEditImportFileDialogFilter";
		public const String curveEditExportFileDialogFilter = "curveEditExportFileDialogFilter";
		/// <summary>
		/// Title and Message keys come in pairs for one message. Incorrect resolution, points out
		/// of range and import error each have both.
		/// </summary>
		public const String curveEditIncorrectResolutionTitle = "curveEditIncorrectResolutionTitle";
		public const String curveEditIncorrectResolutionMessage = "curveEditIncorrectResolutionMessage";
        public const String curveEditPointsOutOfRangeTitle = "curveEditPointsOutOfRangeTitle";
		public const String curveEditPointsOutOfRangeMessage = "curveEditPointsOutOfRangeMessage";
		public const String curveEditErrorImportTitle = "curveEditErrorImportTitle";
		public const String curveEditErrorImportMessage = "curveEditErrorImportMessage";
		public const String curveEditGridColumnNumber = "curveEditGridColumnNumber";
		/// <summary>
		/// These tool strip keys label the add, remove, import and export point actions.
		/// </summary>
		public const String curveEditToolStripAddPoint = "curveEditToolStripAddPoint";
        public const String curveEditToolStripRemovePoint = "curveEditToolStripRemovePoint";
        public const String curveEditToolStripImportPoints = "curveEditToolStripImportPoints";
        public const String curveEditToolStripExportPoints = "curveEditToolStripExportPoints";
        /// <summary>
        /// The LAI label and its not-configured text are separate keys.
        /// </summary>
        public const String curveEditLabelLAI = "curveEditLabelLAI";
        public const String curveEditLAINotConfigured = "curveEditLAINotConfigured";
        public const String curveEditDimension = "curveEditDimension";
        public const String curveEditResolution = "curveEditResolution";
        public const String curveEditChartTitle = "curveEditChartTitle";
        /// <summary>
        /// These two keys break the curveEdit pattern because their values start with neq. Lookups
        /// therefore use neqChangeLaiForCurveCaption and neqChangeLaiForCurve, not the constant
        /// names.
        /// </summary>
        public const String curveEditChangeLaiCaption = "neqChangeLaiForCurveCaption";
        public const String curveEditChangeLai = "neqChangeLaiForCurve";
		#endregion
	}
}
