using System;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Class is holding basic CRUD operations for handling templates
    /// </summary>
    public class TemplateHelper : BaseLiteEditHelperClass
    {
        #region Variables

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static readonly TemplateHelper Instance = new TemplateHelper();

        #endregion //Variables
        /// <inheritdoc />
        protected override CoreObjectType DataType => CoreObjectType.Template;

        /// <summary>
        /// Private constructor for singleton class.
        /// </summary>
        private TemplateHelper()
        {
        }
        /// <summary>
        /// Method used for instance of Helper class
        /// </summary>
        /// <returns></returns>
        public static TemplateHelper GetInstance()
        {
            // The single instance is created once when the type is initialised and is shared by
            // all callers.
            return Instance;
        }

        /// <summary>
        /// Gets the specific template , which supports desired values.
        /// </summary>
        /// <param name="controllerType">Type of the controller.</param>
        /// <param name="applicationBranch">The application branch.</param>
        /// <param name="applicationVersion">The application version.</param>
        /// <param name="applicationType">Type of the application.</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns></returns>
        public TemplateDto GetSpecificTemplate(byte controllerType = default(byte), int applicationBranch = default(int),
            Version applicationVersion = null, int applicationType = default(int), LiteEditClient leClient = null)
        {
            // A template matches when at least one of its supported-controller entries accepts all
            // four requested values, each judged by that entry's own validation flags.
            Func<TemplateDto, bool> templateValidationFunction = t => t.SuppControllerIds.Any(supp =>
               ValidateParameter(supp.ControllerType, supp.ControllerTypeValidation, controllerType) &&
               ValidateParameter(supp.ApplicationBranch, supp.ApplicationBranchValidation, applicationBranch) &&
               ValidateParameter(supp.ApplicationType, supp.ApplicationTypeValidation, applicationType) &&
               ValidateParameter(supp.ApplicationVersion, supp.ApplicationVersionValidation, applicationVersion));

            // The filter runs inside GetItems, so only templates passing every check come back
            // here.
            var matchingTemplates = GetItems(templateValidationFunction, GetPsClientFromLiteEditClient(leClient));

            // No match, or no items returned at all, yields null rather than an exception.
            if (matchingTemplates == null || !matchingTemplates.Any()) return null;

            // When several templates match, the one with the lowest Order wins; equal Order values
            // keep the order GetItems returned.
            return matchingTemplates.OrderBy(t => t.Order).FirstOrDefault();
        }
        /// <summary>
        /// Gets the specific template , which supports desired values.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="controllerType">Type of the controller.</param>
        /// <param name="applicationBranch">The application branch.</param>
        /// <param name="applicationVersion">The application version.</param>
        /// <param name="applicationType">Type of the application.</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns></returns>
        public TemplateDto GetSpecificTemplate(out byte[] data, byte controllerType = default(byte), int applicationBranch = default(int),
            Version applicationVersion = null, int applicationType = default(int), LiteEditClient leClient = null)
        {
            // The out parameter must be assigned on every path, so it starts as null for the
            // no-match case.
            data = null;

            var template = GetSpecificTemplate(controllerType, applicationBranch, applicationVersion, applicationType,
                leClient);
            if (template == null) return null;

            // Template data is fetched with the same client that was used to find the template.
            data = GetTemplateData(template, leClient);
            return template;

        }
        /// <summary>
        /// Returns true when the stored value relates to the requested one in a way the flags
        /// allow; a null sorts below any non-null value and equals another null.
        /// </summary>
        private bool ValidateParameter<T>(T value, ValueValidationType validationType, T requestedValue) where T : IComparable
        {
            int compareTo;
            // The null checks run before CompareTo so that a null stored value never has a method
            // called on it.
            if (value == null && requestedValue == null)
                compareTo = 0;
            else if (value == null)
                compareTo = -1;
            else if (requestedValue == null)
                compareTo = 1;
            else
                compareTo = value.CompareTo(requestedValue);
            // All accepts any value; otherwise Equal, Lower and Higher each accept one comparison
            // outcome. For example, Equal|Lower accepts a stored version 1.0 against a requested
            // 2.0, because compareTo is negative.
            if (validationType.HasFlag(ValueValidationType.AllValues) ||
               (validationType.HasFlag(ValueValidationType.EqualValue) && compareTo == 0) ||
               (validationType.HasFlag(ValueValidationType.LowerThanValue) && compareTo < 0) ||
               (validationType.HasFlag(ValueValidationType.HigherThanValue)) && compareTo > 0)
                return true;
            return false;

        }

        /// <summary>
        /// Gets the template data.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns></returns>
        public byte[] GetTemplateData(TemplateDto item, LiteEditClient leClient = null)
        {
            // A null item falls through to Guid.Empty, so the lookup goes ahead with an empty id
            // instead of throwing.
            return GetTemplateData(item?.Id ?? Guid.Empty, leClient);
        }

        /// <summary>
        /// Gets the template data.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns></returns>
        public byte[] GetTemplateData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Adds the template.
        /// </summary>
        /// <param name="item">The item to be saved.</param>
        /// <param name="fieldData">Not required, if leave empty, only dto will be added</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns>True if added, or false if failed</returns>
        public bool AddTemplate(TemplateDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }
        /// <summary>
        /// Deletes the template.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns></returns>
        public bool DeleteTemplate(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }
        /// <summary>
        /// Updates the template.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="data">The data.</param>
        /// <param name="leClient">Optional LiteEditClient instance for utilizing psClient connection from LiteEdit instance </param>
        /// <returns></returns>
        public bool UpdateTemplate(TemplateDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            // The data may be null; it is passed on as given, together with the item.
            return base.UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
