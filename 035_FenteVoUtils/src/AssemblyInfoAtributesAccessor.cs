/*
 * Wraps one assembly and reads its version and its configuration attribute on each access.
 */
using System.Reflection;

namespace FenteVo.Utils
{
    /// <summary>
    /// Reads the version and the assembly attributes of an assembly.
    /// </summary>
    public class AssemblyInfoAtributesAccessor
    {
        private readonly Assembly assembly;

        public AssemblyInfoAtributesAccessor(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public string AssemblyVersion
        {
            get { return assembly.GetName().Version.ToString(); }
        }

        public string AssemblyConfiguration
        {
            get
            {
                AssemblyConfigurationAttribute attribute = (AssemblyConfigurationAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyConfigurationAttribute));
                // An assembly without the configuration attribute yields an empty string.
                return attribute != null ? attribute.Configuration : string.Empty;
            }
        }
    }
}
