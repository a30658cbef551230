/*
 * xUnit tests of platform detection against a simulated target. The target is described by
 * SSR_SIM_* environment variables and FRU image files, and the saved latest-platform configuration
 * file is also shared state. The constructor resets that shared state, so the tests must run one
 * at a time. They cover forced detection by device id, FRU, probe and CPUID, and the fallback to
 * the saved latest platform. They also cover the name-to-platform conversion, the FRU parser, the
 * I2C EEPROM read path and the CPUID filter on module links.
 */
using Intel.SSR.Actions.Scan;
using Intel.SSR.Common.Paths;
using Intel.SSR.Data.PlatformObject;
using Intel.SSR.Formats.Fru;
using Intel.SSR.Hardware.EEproms;
using Intel.SSR.Hardware.Fru;
using Intel.SSR.Services.I2C;
using Intel.SSR.Services.PlatformDetection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TTK2Configuration;
using Xunit;

// The tests change the simulated target's environment variables and the saved files: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intel.SSR.Services.PlatformDetection.Tests
{
    public class PlatformDetectionTests
    {
        /// <summary>
        /// The variables that the constructor clears; the SSR_SIM_PSS_ ones are not among them.
        /// </summary>
        private static readonly String[] simulatedTarget = { "SSR_SIM_THUMBKINGS", "SSR_SIM_INTERFACE", "SSR_SIM_CPUID", "SSR_SIM_IDCODE", "SSR_SIM_BOARDID", "SSR_SIM_FRU" };

        // Each test starts with no target and no latest detected platform saved.
        public PlatformDetectionTests()
        {
            foreach (String name in simulatedTarget)
            {
                // A null value deletes the variable from the process environment, so a value set
                // by an earlier test can't leak into this one.
                Environment.SetEnvironmentVariable(name, null);
            }
            // File.Delete does nothing when the file is absent; LoadConfigurations then returns
            // defaults with IsDefault true.
            File.Delete(Configurations.StaticPath);
        }

        [Fact]
        public void MiniDvpForcedIsSavedAsTheLatestDetectedPlatform()
        {
            // With every variable cleared, the device id MDVP-1 alone is expected to give the CNL
            // MiniDVP configuration.
            PlatformObject platform = new PlatformTypeDetection("MDVP-1").DetectPlatform(true);

            Assert.Equal("CNL_MiniDVP", platform.XmlFileName);
            Assert.Equal("CNL_MiniDVP", platform.BoardName);
            Configurations latest = Configurations.LoadConfigurations();
            Assert.Equal(Platforms.MiniDVP_CNL, latest.LatestPlatform);
            Assert.Equal("CNL_MiniDVP", latest.BoardName);
            Assert.False(latest.IsDefault);
            // The relative path resolves against the working directory, where detection is
            // expected to write the short family name, CNL here.
            Assert.Equal("CNL", File.ReadAllText("LatestDetectedPlatformType.XML"));
        }

        [Fact]
        public void NotForcedReadsTheLatestDetectedPlatformWithoutProbing()
        {
            // the target's FRU names BXT-P RVP; the latest detected platform wins without a look at it
            Environment.SetEnvironmentVariable("SSR_SIM_FRU", WriteFru(FruImage("Intel", "BXT-P RVP")));
            Configurations.SaveConfigurationsToFile(new Configurations { LatestPlatform = Platforms.Icl });
            // with MiniPort80_smbus.XML away, only Icl.XML itself can give the configuration
            String fallback = Path.Combine(Paths.CurrentDirectory, "Xml Configurations", "MiniPort80_smbus.XML");
            // With the fallback file moved away, only Icl.XML can supply Icl's configuration; the
            // finally block restores the file for later tests.
            File.Move(fallback, fallback + ".moved");
            try
            {
                Assert.Equal("Icl", new PlatformTypeDetection("TK-1").DetectPlatform(false).XmlFileName);
            }
            finally
            {
                File.Move(fallback + ".moved", fallback);
            }

            // MiniDVP_CNL has no XML file of its name: MiniPort80_smbus.XML is read
            Configurations.SaveConfigurationsToFile(new Configurations { LatestPlatform = Platforms.MiniDVP_CNL });
            // The expected XmlFileName is the saved platform's name, not the name of the file that
            // was read.
            Assert.Equal("MiniDVP_CNL", new PlatformTypeDetection("TK-1").DetectPlatform(false).XmlFileName);
        }

        [Theory]
        [InlineData("BxtVV", Platforms.BxtVV)]
        [InlineData("Karkom", Platforms.Karkom)]
        [InlineData("MiniPort80_smbus", Platforms.MiniPort80_smbus)]
        [InlineData("BXT_P", Platforms.BXT_P)]
        [InlineData("CNL_MiniDVP", Platforms.MiniDVP_CNL)]
        [InlineData("Icl", Platforms.Icl)]
        [InlineData("Unknown", Platforms.MSFF)]
        [InlineData(null, Platforms.MSFF)]
        public void ConvertStringToPlatformTypeKnowsThePlatformNames(String name, Platforms expected)
        {
            // CNL_MiniDVP maps to MiniDVP_CNL, and both unknown names and null fall back to MSFF.
            Assert.Equal(expected, PlatformTypeDetection.ConvertStringToPlatformType(name));
        }

        [Fact]
        public void MissingXmlConfigurationFailsTheDetection()
        {
            String path = Path.Combine(Paths.CurrentDirectory, "Xml Configurations", "CNL_MiniDVP.XML");
            File.Move(path, path + ".moved");
            try
            {
                // Assert.Throws matches the exact type, so the detection must throw Exception
                // itself, not a subclass.
                Exception ex = Assert.Throws<Exception>(() => new PlatformTypeDetection("MDVP-1").DetectPlatform(true));
                Assert.StartsWith("Failed to detect the platform", ex.Message);
            }
            finally
            {
                File.Move(path + ".moved", path);
            }
        }

        [Fact]
        public void ManagerDetectsOnTheFirstConnectedThumbKing()
        {
            // With SSR_SIM_THUMBKINGS unset, the connected list is empty and the manager is
            // expected to throw.
            Exception ex = Assert.Throws<Exception>(() => PlatformDetectionManager.DetectPlatform(true));
            Assert.Contains("Failed to detect ThumbKing device", ex.Message);

            // only the first ThumbKing's id names a MiniDVP
            Environment.SetEnvironmentVariable("SSR_SIM_THUMBKINGS", "MDVP-1,TK-2");
            // The list is split on commas, and MDVP-1, the first entry, decides the platform.
            Assert.Equal("CNL_MiniDVP", PlatformDetectionManager.DetectPlatform(true).XmlFileName);
        }

        [Fact]
        public void ThumbKingProbePicksTheCpuModuleByItsIdcode()
        {
            // C7E013 has the same CPUID and does not link to board 0x1A
            SimulateTarget("ThumbKing", "0x10B7E013", "0x1A");

            // The ThumbKing interface, with IDCODE 0x10B7E013 and board id 0x1A, is expected to
            // reach the IceLake U DDR4 RVP configuration, which is then saved as the latest
            // platform.
            PlatformObject platform = new PlatformTypeDetection("TK-1").DetectPlatform(true);

            Assert.Equal("Icl", platform.XmlFileName);
            Assert.Equal("IceLake U DDR4 RVP", platform.BoardName);
            Assert.Equal(Platforms.Icl, Configurations.LoadConfigurations().LatestPlatform);
        }

        [Fact]
        public void HostCpuIsPickedByItsCpuidAloneAsTheLastMatchingModule()
        {
            SimulateTarget(null, null, "0x1A");
            // With no interface and no IDCODE, only CPUID 706E5 and board 0x1A remain, and this
            // pair is expected to find no board.
            Assert.Null(new PlatformTypeDetection("TK-1").DetectPlatform(true));

            Environment.SetEnvironmentVariable("SSR_SIM_BOARDID", "0x1B");
            // Changing only the board id to 0x1B lets the CPUID alone reach IceLake Y LP4 RVP.
            Assert.Equal("IceLake Y LP4 RVP", new PlatformTypeDetection("TK-1").DetectPlatform(true).BoardName);
        }

        [Fact]
        public void DiskOnKeyFruNamesThePlatformBeforeAnyProbe()
        {
            SimulateTarget("ThumbKing", "0x10B7E013", "0x1A");
            Environment.SetEnvironmentVariable("SSR_SIM_FRU", WriteFru(FruImage("Intel", "BXT-P RVP", "SN0001")));

            // The target alone would give Icl, but the FRU product name is expected to win and
            // write the family BXT.
            PlatformObject platform = new PlatformTypeDetection("TK-1").DetectPlatform(true);

            Assert.Equal("BXT_P", platform.XmlFileName);
            Assert.Equal("BXT-P RVP", platform.BoardName);
            Assert.Equal(Platforms.BXT_P, Configurations.LoadConfigurations().LatestPlatform);
            Assert.Equal("BXT", File.ReadAllText("LatestDetectedPlatformType.XML"));
        }

        [Fact]
        public void UnknownFruProductGivesTheLatestDetectedPlatformOrNull()
        {
            Environment.SetEnvironmentVariable("SSR_SIM_FRU", WriteFru(FruImage("Intel", "Mystery Board")));
            // The FRU names a product that no module carries, and with no saved platform the
            // result is null; once Icl is saved, the same forced call returns Icl.
            Assert.Null(new PlatformTypeDetection("TK-1").DetectPlatform(true));

            Configurations.SaveConfigurationsToFile(new Configurations { LatestPlatform = Platforms.Icl });
            Assert.Equal("Icl", new PlatformTypeDetection("TK-1").DetectPlatform(true).XmlFileName);
        }

        [Fact]
        public void FruFileReadsTheBoardAreaFieldsUpToTheEndMarker()
        {
            List<Byte> image = FruImage("Intel", "BXT-P RVP", "SN0001");
            // These bytes follow the 0xC1 marker that FruImage already appended, so the parser
            // must stop before the part-number field.
            image.AddRange(new Byte[] { 0xC2, (Byte)'P', (Byte)'N' });

            FruFile fru = new FruFile();
            fru.Load(image.ToArray());

            List<FruRetType> fields = fru.GetBoardInfoArea();
            Assert.Equal(new[] { "Board Manufacturer", "Board Product Name", "Board Serial Number" }, fields.Select(field => field.FieldName));
            Assert.Equal(new[] { "Intel", "BXT-P RVP", "SN0001" }, fields.Select(field => field.Sstring));
            Assert.Equal("BXT-P RVP", fru.GetBoardInfoAreaBoardProductName().Sstring);
        }

        [Fact]
        public void I2cEepromFruIsReadFromTheOffsetItWrites()
        {
            List<Byte> image = FruImage("Intel", "BXT-P RVP");
            Environment.SetEnvironmentVariable("SSR_SIM_FRU", WriteFru(image));

            // The factories construct through Activator.CreateInstance with these arguments, so
            // they must match a constructor of the implementation.
            IEEpromI2c eeprom = Intel.SSR.Hardware.EEproms.Factory<IEEpromI2c>.Create<I2CPriOneByteOffset>((Byte)0xAC, I2CInterfaceFactory.OpenInterfaceXdp());
            IFruEEprom fruEEprom = Intel.SSR.Hardware.Fru.Factory<IFruEEprom>.Create<FruEEpromI2c>(eeprom);

            // The one written byte, 14, is the copy start in the simulated bus, so bytes 14 to 19
            // come back: 0xC5 and "Intel".
            Assert.Equal(image.GetRange(14, 6), eeprom.Read(14, 6));
            // The adapter always asks for 256 bytes; the bus leaves everything past the short
            // image as zeros.
            Assert.Equal(256, fruEEprom.ReadRawFruContent().Length);
            Assert.Equal("BXT-P RVP", fruEEprom.ReadBoarInfoArea()[1].Sstring);
        }

        [Fact]
        public void LinkToWithACpuidHoldsForThatCpuidAlone()
        {
            String path = Path.GetTempFileName();
            // CPU module A1 links to B1 for any CPUID and to B2 only for CPUID 2.
            File.WriteAllText(path, "<ModulesDB><A1 HType=\"CPU\"><LinkTo DevID=\"B1\"/><LinkTo DevID=\"B2\" cpuid=\"2\"/></A1></ModulesDB>");
            String shippedDB = ModulesDBMaster.PathToXmlDB;
            // PathToXmlDB is static and shared, so the shipped path is kept and restored in
            // finally.
            ModulesDBMaster.PathToXmlDB = path;
            try
            {
                // CPUID 1 drops B2 because its cpuid attribute differs; CPUID 2 keeps both links
                // in document order.
                Assert.Equal(new[] { "B1" }, ModulesDBMaster.GetLinkToDevIDList("A1", ModulesDBMaster.GetLinkTo("A1", "1")));
                Assert.Equal(new[] { "B1", "B2" }, ModulesDBMaster.GetLinkToDevIDList("A1", ModulesDBMaster.GetLinkTo("A1", "2")));
            }
            finally
            {
                ModulesDBMaster.PathToXmlDB = shippedDB;
            }
        }

        private static void SimulateTarget(String hostInterface, String idcode, String boardId)
        {
            // A null argument deletes the variable, which makes AutoProbeTypeDiscover answer
            // OSInfo.
            Environment.SetEnvironmentVariable("SSR_SIM_INTERFACE", hostInterface);
            // Every simulated target reports CPUID 706E5, which SimulatedProbe parses as hex.
            Environment.SetEnvironmentVariable("SSR_SIM_CPUID", "706E5");
            Environment.SetEnvironmentVariable("SSR_SIM_IDCODE", idcode);
            Environment.SetEnvironmentVariable("SSR_SIM_BOARDID", boardId);
        }

        // An IPMI FRU image: the common header, then the board area (at 8) with these fields and the end marker.
        private static List<Byte> FruImage(params String[] fields)
        {
            // Byte 3 is 1, so FruFile starts the fields at 1 * 8 + 6 = 14, right after the six
            // bytes 1, 4, 0, 0, 0, 0 at index 8.
            List<Byte> image = new List<Byte> { 1, 0, 0, 1, 0, 0, 0, 0xFE, 1, 4, 0, 0, 0, 0 };
            foreach (String field in fields)
            {
                // This is the type/length byte: the low six bits hold the length, so "Intel" gives
                // 0xC5, and a field must stay under 64 characters.
                image.Add((Byte)(0xC0 | field.Length));
                image.AddRange(Encoding.Latin1.GetBytes(field));
            }
            image.Add(0xC1);
            return image;
        }

        private static String WriteFru(List<Byte> image)
        {
            // Each image gets a new temp file, and callers set that path as SSR_SIM_FRU.
            String path = Path.GetTempFileName();
            File.WriteAllBytes(path, image.ToArray());
            return path;
        }
    }
}
