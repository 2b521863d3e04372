/*
 * Checks three shared controller helpers: conversion of raw integers and byte buffers between
 * units, the upper-case hex MD5 used for login, and the archive file extension chosen per
 * controller type. Conversion is also checked for clamping to limits and for the exceptions on
 * overflow, unknown units and unknown unit pairs. Each test builds its inputs inline, so the tests
 * share no state.
 */
using System;
using System.Text;
using FenteVo.Controller.Common;
using FenteVo.Controller.Common.Units;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    public class ControllerCommonTests
    {
        [Fact]
        public void UnitsConvertBetweenMetricAndImperial()
        {
            // FromDecimalPlaces 1 makes raw 100 mean 10.0 bar, which is about 145.04 psi and gives
            // 145 with no decimals. Invert swaps the direction, so 145 psi comes back as raw 100.
            var pressure = new ConversionSettings { From = ConversionSettings.DetectUnit("bar"), To = ConversionSettings.DetectUnit("psi"), FromDecimalPlaces = 1, ToDecimalPlaces = 0, DataSize = 2 };
            Assert.Equal(145, ConversionManager.Convert(100, pressure));
            pressure.Invert();
            Assert.Equal(100, ConversionManager.Convert(145, pressure));

            var temperature = new ConversionSettings { From = Unit.Celsius, To = Unit.Fahrenheit, DataSize = 1, IsSigned = true };
            // With one signed byte, -20 °C becomes -4 °F. The byte overload takes and returns the
            // raw buffer.
            Assert.Equal(new byte[] { unchecked((byte)-4) }, ConversionManager.Convert(new byte[] { unchecked((byte)-20) }, temperature));
            Assert.Equal(212, ConversionManager.Convert(100, new ConversionSettings { From = Unit.Celsius, To = Unit.Fahrenheit, DataSize = 2 }));
            Assert.Equal(-148, ConversionManager.Convert(-100, new ConversionSettings { From = Unit.Celsius, To = Unit.Fahrenheit, DataSize = 4, IsSigned = true }));
            // 4 000 000 000 km does not fit in int, so the unsigned 4-byte values pass through
            // unchecked casts. 2 485 484 000 miles is the result, read back the same way.
            Assert.Equal(unchecked((int)2485484000u), ConversionManager.Convert(unchecked((int)4000000000u), new ConversionSettings { From = Unit.Kilometer, To = Unit.Mile, DataSize = 4 }));

            // 200 °C is 392 °F, too big for one unsigned byte: the high limit stands in.
            var overflow = new ConversionSettings { From = Unit.Celsius, To = Unit.Fahrenheit, DataSize = 1 };
            Assert.Equal(250, ConversionManager.Convert(200, overflow, 0, 250, out var limitUsed));
            Assert.True(limitUsed);
            // The project's own OverflowException is named in full because the System one is also
            // in scope. Without limits, the oversized result throws instead of being clamped.
            Assert.Throws<FenteVo.Controller.Common.Units.OverflowException>(() => ConversionManager.Convert(200, overflow));

            Assert.Throws<UnknownUnitException>(() => ConversionSettings.DetectUnit("furlong"));
            // Both units are known, but no conversion joins bar to miles.
            Assert.Throws<UnknownConversionException>(() => ConversionManager.Convert(1, new ConversionSettings { From = Unit.Bar, To = Unit.Mile, DataSize = 1 }));
        }

        [Fact]
        public void LoginHashIsUpperCaseHexOfMd5OverNonceAndCredentials()
        {
            var hash = Security.GetHashedCredentials(Encoding.ASCII.GetBytes("abc"), "");
            // The expected string is the MD5 of "abc" in upper-case hex, returned as ASCII bytes
            // rather than raw digest bytes.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Encoding.ASCII.GetString(hash));
            // A nonce of "a" with credentials "bc" gives the same hash, so the digest runs over
            // the nonce bytes followed by the credential text.
            Assert.Equal(Security.GetHashedCredentials(new byte[] { 0x61 }, "bc"), hash);
        }

        [Fact]
        public void ArchiveExtensionFollowsControllerType()
        {
            Assert.Equal("aig", ControllerArchiveExtensions.GetArchiveExtension(ControllerType.IG));
            Assert.Equal("ail3", ControllerArchiveExtensions.GetArchiveExtension(ControllerType.ILX));
            Assert.Equal("aig3", ControllerArchiveExtensions.GetArchiveExtension(ControllerType.IG500));
            Assert.Equal("apma", ControllerArchiveExtensions.GetArchiveExtension((byte)ControllerType.APM403));
            Assert.Equal(string.Empty, ControllerArchiveExtensions.GetArchiveExtension(ControllerType.Inteli4));
            // An unlisted type and a byte that names no type both yield an empty string rather
            // than an exception. The byte overload is also checked with APM403.
            Assert.Equal(string.Empty, ControllerArchiveExtensions.GetArchiveExtension((byte)200));
        }
    }
}
