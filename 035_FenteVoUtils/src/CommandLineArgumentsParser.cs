using System;

namespace FenteVo.Utils
{
    /// <summary>
    /// Reads switches ("-name" or "/name") and parameters ("-name value") from the command line;
    /// names are compared without regard to case.
    /// </summary>
    public class CommandLineArgumentsParser
    {
        private readonly string[] args;

        public CommandLineArgumentsParser(string[] args)
        {
            this.args = args ?? new string[0];
        }

        protected bool ExistsSwitch(string name)
        {
            return IndexOf(name) >= 0;
        }

        protected bool ExistsParam(string name, out string value)
        {
            int index = IndexOf(name);
            value = (index >= 0 && index + 1 < args.Length) ? args[index + 1] : null;
            return value != null;
        }

        private int IndexOf(string name)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.Length > 1 && (arg[0] == '-' || arg[0] == '/') && string.Equals(arg.Substring(1), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
