/*
 * Holds one remote control entry: a name, a nullable Boolean value and an index.
 */
using FenteVo.Controller.Configuration;

namespace FenteVo.Controller.Entities
{
    public class RemoteControl
    {
        public IName Name { get; set; }
        public bool? Value { get; set; }

        public uint Index { get; set; }
    }
}
