/*
 * Exercises data types made by DataType.CreateInstance: reading raw bytes as a value or as a
 * parameter, formatting, parsing text, and writing back through Written, which returns what Write
 * puts into a fresh stream. Invariant culture keeps decimal points and dates independent of
 * machine settings.
 */
using System;
using System.Globalization;
using System.IO;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    public class ControllerDataTypesTests
    {
        private static byte[] Written(DataType value)
        {
            using (var stream = new MemoryStream())
            {
                value.Write(stream);
                return stream.ToArray();
            }
        }

        [Fact]
        public void ValuesAreReadWrittenFormattedAndParsed()
        {
            var culture = CultureInfo.InvariantCulture;
            var options = new ParseOptions { FormatProvider = culture };

            // Two decimal places: the raw -1234 shows as -12.34, and parsing 5.5 stores 550.
            var number = (Integer16)DataType.CreateInstance(DataTypeIdentifier.Signed16, 2);
            number.ReadValue(BitConverter.GetBytes((short)-1234));
            Assert.Equal("-12.34", number.ToString(culture));
            number.Parse("5.5", options);
            Assert.Equal(BitConverter.GetBytes((short)550), Written(number));
            Assert.False(number.TryParse("x", options));
            // 0x8000 is the controller's invalid value: a value shows it, a parameter does not.
            number.ReadValue(new byte[] { 0x00, 0x80 });
            Assert.Equal("#####", number.ToString(culture));
            // As a parameter, the same bytes are the plain number -32768, shown as -327.68.
            number.ReadParameter(new byte[] { 0x00, 0x80 });
            Assert.Equal("-327.68", number.ToString(culture));

            var unsigned = DataType.CreateInstance(DataTypeIdentifier.Unsigned32, 1);
            unsigned.ReadParameter(BitConverter.GetBytes(123456u));
            Assert.Equal("12345.6", ((FenteVo.Controller.DataTypes.Decimal)unsigned).ToString(culture));

            var bits = (Binary)DataType.CreateInstance(DataTypeIdentifier.Binary16);
            // The bytes form the little-endian word 0x8005, with bits 0, 2 and 15 set; ToString
            // lists bit 0 first, so those bits are the 1s at the start and end.
            bits.ReadValue(new byte[] { 0x05, 0x80 });
            Assert.Equal("1010 0000 0000 0001", bits.ToString(' ', 4));
            Assert.True(bits.GetBit(15));
            Assert.False(bits.GetBit(1));

            var text = (FenteVo.Controller.DataTypes.String)DataType.CreateInstance(DataTypeIdentifier.ShortString);
            text.Parse("Genset 1");
            // An 8-character text still writes 16 bytes, and 17 characters do not fit.
            Assert.Equal(16, Written(text).Length);
            Assert.Equal("Genset 1", text.ToString());
            Assert.False(text.TryParse(new string('x', 17)));

            var address = DataType.CreateInstance(DataTypeIdentifier.IpAddress);
            address.ReadParameter(System.Text.Encoding.ASCII.GetBytes("192.168.1.254"));
            Assert.Equal("192.168.1.254", address.ToString());

            var date = (FDate)DataType.CreateInstance(DataTypeIdentifier.FDate);
            // Each byte is two decimal digits in the order day, month, two-digit year; writing
            // 2025-02-03 gives 03, 02, 25 in the same order.
            date.ReadParameter(new byte[] { 0x31, 0x12, 0x24 });
            Assert.Equal(new DateTime(2024, 12, 31), (DateTime?)date);
            date.Parse("2025-02-03", options);
            Assert.Equal(new byte[] { 0x03, 0x02, 0x25 }, Written(date));

            var time = (FTime)DataType.CreateInstance(DataTypeIdentifier.FTime);
            // Hours, minutes and seconds as two-digit pairs: 12, 34, 56.
            time.ReadParameter(new byte[] { 0x12, 0x34, 0x56 });
            Assert.Equal("12:34:56", time.ToString(culture));

            SerialNumber serial = 0x12345623u;
            // The low byte 0x23 reads as year 2023 and the next, 0x56, as month 56 with no check
            // against 12; converting back returns the original number.
            Assert.Equal(2023, serial.ManufactureYear);
            Assert.Equal(56, serial.ManufactureMonth);
            Assert.Equal(0x3412, serial.OrderNumber);
            Assert.Equal(0x12345623u, (uint)serial);

            var timer = (Timer)DataType.CreateInstance(DataTypeIdentifier.Timer);
            timer.FirstOccurrence = new DateTime(2024, 5, 17, 12, 34, 0);
            timer.Mode = Timer.TimerMode.Daily;
            timer.TimeSpan = TimeSpan.FromMinutes(90);
            timer.Daily.DayRepeat = 3;
            var copy = new Timer();
            // The copy is parsed from the written bytes in the dash-separated hexadecimal form
            // that BitConverter.ToString produces.
            copy.Parse(BitConverter.ToString(Written(timer)));
            Assert.Equal(new DateTime(2024, 5, 17, 12, 34, 0), copy.FirstOccurrence);
            Assert.Equal("Daily", copy.ToString());
            // Duration counts minutes: the 90-minute TimeSpan gives 90.
            Assert.Equal(90, copy.Duration);
            Assert.Equal(3, copy.Daily.DayRepeat);
            Assert.Throws<ArgumentOutOfRangeException>(() => timer.TimeSpan = TimeSpan.FromHours(25));

            // A Domain has no fixed size, so it must be created with an explicit one.
            Assert.Throws<ArgumentException>(() => DataType.CreateInstance(DataTypeIdentifier.Domain));
            Assert.Equal(5, DataType.CreateInstance(DataTypeIdentifier.Domain, 0, 5).Size);
        }
    }
}
