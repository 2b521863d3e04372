/*
 * Default settings for parsing: the current culture, floating-point numbers with thousands
 * separators, UTF-8 for strings, and no DateTimeStyles flags.
 */
using System;
using System.Globalization;
using System.Text;

namespace FenteVo.Controller.DataTypes
{
    public class ParseOptions
    {
        public DateTimeStyles DateTimeStyles { get; set; }
        public IFormatProvider FormatProvider { get; set; } = CultureInfo.CurrentCulture;
        public NumberStyles NumberStyles { get; set; } = NumberStyles.Float | NumberStyles.AllowThousands;
        public Encoding Encoding { get; set; } = Encoding.UTF8;
    }
}
