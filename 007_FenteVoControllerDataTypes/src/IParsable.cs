/*
 * Contract for types that load their value from a string, either throwing or reporting failure.
 */
namespace FenteVo.Controller.DataTypes
{
    public interface IParsable
    {
        void Parse(string s);
        void Parse(string s, ParseOptions options);
        bool TryParse(string s);
        bool TryParse(string s, ParseOptions options);
    }
}
