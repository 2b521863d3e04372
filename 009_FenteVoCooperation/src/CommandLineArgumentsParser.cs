using System;
using System.Collections.Generic;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// How <see cref="CommandLineArgumentsParser"/> reads the arguments.
    /// </summary>
    public enum ParseTypes
    {
        /// <summary>
        /// "-name" or "/name" is a switch; followed by an argument that is no name, a parameter with that value.
        /// Names are case-sensitive.
        /// </summary>
        Classic,

        /// <summary>
        /// As <see cref="Classic"/>, with names compared regardless of case.
        /// </summary>
        CaseInsensitive,

        /// <summary>
        /// Every argument is a switch, with or without its leading '-' or '/', names regardless of case.
        /// </summary>
        Switches
    }

    /// <summary>
    /// Parses command line arguments into switches and parameters.
    /// </summary>
    public class CommandLineArgumentsParser
    {
        private readonly HashSet<string> _switches;
        private readonly Dictionary<string, string> _parameters;

        public CommandLineArgumentsParser(string[] args, ParseTypes parseType)
        {
            var comparer = parseType == ParseTypes.Classic ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            _switches = new HashSet<string>(comparer);
            _parameters = new Dictionary<string, string>(comparer);

            for (var i = 0; i < args.Length; i++)
            {
                if (parseType == ParseTypes.Switches)
                {
                    _switches.Add(args[i].TrimStart('-', '/'));
                }
                else if (IsName(args[i]))
                {
                    var name = args[i].Substring(1);
                    if (i + 1 < args.Length && !IsName(args[i + 1]))
                        _parameters[name] = args[++i];
                    else
                        _switches.Add(name);
                }
            }
        }

        /// <summary>
        /// True where the name stands alone on the command line.
        /// </summary>
        public bool SwitchExists(string name)
        {
            return _switches.Contains(name);
        }

        /// <summary>
        /// True where the name stands with a value; the value comes out in <paramref name="value"/>.
        /// </summary>
        public bool ParameterExists(string name, out string value)
        {
            return _parameters.TryGetValue(name, out value);
        }

        private static bool IsName(string arg)
        {
            return arg.Length > 1 && (arg[0] == '-' || arg[0] == '/');
        }
    }
}
