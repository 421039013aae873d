/*
 * Feeds InfParser a complete storage driver INF held as a string, then variants with one fragment
 * removed or altered. Each case checks either the parsed InfDocument or the InternalErrorCode
 * carried by the thrown SetupException. Lines turns the text into the array of lines the parser
 * takes.
 */
using System;
using Interfaces.Core;
using Interfaces.Core.Inf;
using SetupRST.Tools;
using SetupRST.Tools.Inf;
using SetupRST.Tools.SystemApi;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class InfParserTests
    {
        /// <summary>
        /// The error tests edit this text by plain string replacement, so each fragment they
        /// replace must appear in it exactly as written.
        /// </summary>
        private const string FullInf = @"; a storage driver
[Version]
Signature=""$WINDOWS NT$""
Class=SCSIAdapter
ClassGuid={4D36E97B-E325-11CE-BFC1-08002BE10318}
ExtensionId={6f0c4a2e-3b9d-4c1e-8a57-2d4e9b7c1f30}
DriverVer=03/07/2024,19.5.2.1049 ; date, version
CatalogFile.NTamd64=stor.cat

[Manufacturer]
%Mfg%=Models,NTamd64.10.0...17763

[Models.NTamd64.10.0...17763]
%Desc%=Install,PCI\VEN_1234&DEV_0001&CC_0104, PCI\VEN_1234&DEV_0002
%Desc2%=Install2,PCI\VEN_1234&DEV_0001&CC_0104

[SourceDisksFiles]
stor.sys=1

[SourceDisksFiles.amd64]
storlib.dll=1

[Strings]
Mfg=""Maker""
";

        private readonly InfParser _parser = new InfParser(new FileSystem());

        [Fact]
        public void ReadsTheVersionClassDeviceIdsFilesCatalogAndTargetOs()
        {
            // Device IDs come from both model lines, with the repeated ID kept once and the
            // comma-separated second ID split off; files from both SourceDisksFiles sections are
            // combined.
            var doc = _parser.Parse(Lines(FullInf), @"C:\drivers\stor.inf", new InfDocument("stor"));

            Assert.True(doc.IsLoaded);
            // The trailing ';' comment after DriverVer is dropped before the date and version are
            // parsed, and the date reads month first.
            Assert.Equal(new Version(19, 5, 2, 1049), doc.DriverVersion);
            Assert.Equal(new DateTime(2024, 3, 7), doc.DriverDate);
            Assert.Equal("SCSIAdapter", doc.ClassName);
            Assert.Equal(new Guid("6f0c4a2e-3b9d-4c1e-8a57-2d4e9b7c1f30"), doc.ExtensionId);
            Assert.Equal(@"C:\drivers\stor.inf", doc.Path);
            Assert.Equal(new[] { @"PCI\VEN_1234&DEV_0001&CC_0104", @"PCI\VEN_1234&DEV_0002" }, doc.DeviceIds);
            Assert.Equal(new[] { "stor.sys", "storlib.dll" }, doc.DriverFiles);
            Assert.Equal("stor.cat", doc.CatFile);
            // NTamd64.10.0...17763 splits at the dots into amd64, major 10, minor 0, two empty
            // fields read as null product type and suite mask, and build 17763.
            Assert.Equal(InfTargetOsArch.amd64, doc.TargetOsVersion.Architecture);
            Assert.Equal(10, doc.TargetOsVersion.MajorVersion);
            Assert.Equal(0, doc.TargetOsVersion.MinorVersion);
            Assert.Null(doc.TargetOsVersion.ProductType);
            Assert.Null(doc.TargetOsVersion.SuiteMask);
            Assert.Equal(17763, doc.TargetOsVersion.BuildNumber);
        }

        /// <summary>
        /// Each row swaps one fragment of FullInf; an empty replacement blanks that line, and the
        /// last row leaves a target OS text that cannot be recognised.
        /// </summary>
        [Theory]
        [InlineData("[Version]", "[Other]", InternalErrorCode.InfParser_SectionNotFound)]
        [InlineData("DriverVer=03/07/2024,19.5.2.1049", "DriverVer=", InternalErrorCode.InfParser_DriverVersionLineNullOrEmpty)]
        [InlineData("DriverVer=03/07/2024,19.5.2.1049", "DriverVer=2024-03-07,19.5.2.1049", InternalErrorCode.InfParser_DriverVersionDateParseFailed)]
        [InlineData("DriverVer=03/07/2024,19.5.2.1049", "DriverVer=03/07/2024,19.5.x", InternalErrorCode.InfParser_DriverVersionParseFailed)]
        [InlineData("CatalogFile.NTamd64=stor.cat", "", InternalErrorCode.InfParser_CatalogFileEntryNotFound)]
        [InlineData("Class=SCSIAdapter", "", InternalErrorCode.InfParser_DeviceClassEntryNotFound)]
        [InlineData("%Mfg%=Models,NTamd64.10.0...17763", "", InternalErrorCode.InfParser_ManufacturerSectionLineNullOrEmpty)]
        [InlineData("Models,NTamd64.10.0...17763", "Models,XPamd64.10", InternalErrorCode.InfParser_TargetOsVersionNotRecognized)]
        public void MissingSectionsAndBadVersionLinesGiveTheirCodes(string original, string replacement, InternalErrorCode expected)
        {
            var text = Lines(FullInf.Replace(original, replacement));
            var error = Assert.Throws<SetupException>(() => _parser.Parse(text, "stor.inf", new InfDocument("stor")));
            Assert.Equal(expected, error.ErrorCode);
        }

        [Fact]
        public void EmptyTextAndAMissingFileGiveTheirCodes()
        {
            // An empty line array and a missing file path go through different Parse overloads and
            // fail with different codes.
            Assert.Equal(InternalErrorCode.InfParser_TextToParseNullOrEmpty,
                Assert.Throws<SetupException>(() => _parser.Parse(new string[0], "stor.inf", new InfDocument("stor"))).ErrorCode);
            Assert.Equal(InternalErrorCode.InfDocument_InfNotExist,
                Assert.Throws<SetupException>(() => _parser.Parse("/nonexistent/stor.inf", new InfDocument("stor"))).ErrorCode);
        }

        private static string[] Lines(string text)
        {
            // CRLF is folded to LF first, so the verbatim string splits the same way whichever
            // line endings the source was saved with.
            return text.Replace("\r\n", "\n").Split('\n');
        }
    }
}
