using System.Reflection;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Reads the informational attributes of an assembly.
    /// </summary>
    public class AssemblyInfoAttributesAccessor
    {
        private readonly Assembly _assembly;

        public AssemblyInfoAttributesAccessor(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// The copyright text, or an empty string where the assembly has none.
        /// </summary>
        public string AssemblyCopyright => _assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        public string AssemblyTitle => _assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? string.Empty;

        public string AssemblyVersion => _assembly.GetName().Version.ToString();

        public string AssemblyConfiguration => _assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ?? string.Empty;

        public string AssemblyCompany => _assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;

        public string AssemblyDescription => _assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? string.Empty;
    }
}
