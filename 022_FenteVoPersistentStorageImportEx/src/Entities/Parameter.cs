/*
 * A name and value pair, written to export XML as the attributes of a Parameter element.
 */
namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    public class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
