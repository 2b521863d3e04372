using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenteVo.Controller.Common;

namespace FenteVo.Parser.Example
{
    /// <summary>
    /// Example of the parser library: reads a configuration table file and a file with the data of the
    /// values object (the values of all displayed categories, their states after them) and prints the
    /// parsed values as XML.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: ParserExample CONFIGURATION-TABLE-FILE VALUES-FILE");
                return 1;
            }

            var manager = new ControllerManager(File.ReadAllBytes(args[0]));
            var values = manager.ParseValuesData((ushort)ConfigurationTable.ValuesData, File.ReadAllBytes(args[1]));

            var document = new XElement("Values",
                new XAttribute("ControllerType", manager.ControllerType.GetControllerName()),
                values.Select(value => new XElement("Value",
                    new XAttribute("Number", value.Description.Number),
                    value.Description.Name != null ? new XAttribute("Name", value.Description.Name) : null,
                    value.Data.ToString())));
            Console.WriteLine(document);
            return 0;
        }
    }
}
