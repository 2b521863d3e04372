/*
 * Describes an extension module by its one-byte code and its name. The interface gives a read-only
 * view, and the collection holds the module descriptions of one configuration table, passing that
 * table to its base.
 */
namespace FenteVo.Controller.Configuration.ExtensionModule
{
    public interface IExtensionModuleDescription
    {
        byte Code { get; }
        IName NameDescription { get; }
    }

    /// <summary>
    /// An extension (plug-in) module configured in the controller.
    /// </summary>
    public class ExtensionModuleDescription : IExtensionModuleDescription
    {
        public byte Code { get; set; }
        public IName NameDescription { get; set; }
    }

    public class ExtensionModuleDescriptionCollection : DescriptionCollection<ExtensionModuleDescription>
    {
        public ExtensionModuleDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }
}
