/*
 * Works out which platform the tool is attached to and returns its PlatformObject, loaded from
 * "<xmlFileName>.XML" in the "Xml Configurations" folder. Unless detection is forced, the saved
 * latest platform is reused. Otherwise a product name is chosen in order: from a deviceId
 * containing "mdvp", then from FRU board info on the USB disk-on-key, then by probing the CPU on a
 * background thread. ModulesDBMaster maps that product name to an XML file name. A result that is
 * found is saved through Configurations and to LatestDetectedPlatformType.XML before the XML is
 * loaded. The productName and xmlFileName fields are shared with the background thread, and
 * operationCompletedEvent tells the caller when that thread has finished.
 */
using Intel.SSR.Actions.Scan;
using Intel.SSR.Common.DalAssembliesResolver;
using Intel.SSR.Common.Paths;
using Intel.SSR.Common.Templates;
using Intel.SSR.Data.PlatformObject;
using Intel.SSR.Formats.Fru;
using Intel.SSR.Hardware.EEproms;
using Intel.SSR.Hardware.Fru;
using Intel.SSR.Hardware.HardwareDeviceManager;
using Intel.SSR.Hardware.Pss;
using Intel.SSR.Services.ConfigManager;
using Intel.SSR.Services.HostInterface;
using Intel.SSR.Services.I2C;
using Intel.SSR.Services.ProbeCPU;
using stlibs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using tutilities;
using TTK2Configuration;

namespace Intel.SSR.Services.PlatformDetection
{
#region Platform Type Detection Implementation

    /// <summary>
    /// PlatformTypeDetection class detects the platform type by analyzing the specified HDL type and returning platform type and related platform XML data instance.
    /// </summary>
    public class PlatformTypeDetection : IPlatformDetection
    {
        /// <summary>
        /// Folder holding the platform XML files; it is set in Init before any detection runs.
        /// </summary>
        private string pathToXmlConfig;

        /// <summary>
        /// If it contains "mdvp" (in any case), detection takes the MiniDVP names and touches no
        /// hardware; Init replaces null or empty with the first connected ThumbKing ID.
        /// </summary>
        private String deviceId = null;
        private I2CInterface i2cInterface = null;
        // Defining a characteristic about detection process success. It shuold operate as
        // synchronization flag between detection thread and calling thread!!
        private AutoResetEvent operationCompletedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Written by DetectPlatform and by ReadBoardInfo on the background thread, and read by the
        /// caller after the event wait; it is later stored as BoardName.
        /// </summary>
        private String productName = null;
        /// <summary>
        /// An empty value means no platform XML was chosen, so DetectPlatform falls back to the
        /// saved configuration.
        /// </summary>
        private String xmlFileName = "";
        /// <summary>
        /// Set by AutoProbeTypeDiscover before the background thread starts; GetProbe, GetCPUIdCode
        /// and StartSvCrbRecognizationProcess all branch on it.
        /// </summary>
        private HostInterfaceType _actualHostInterface;
        /// <summary>
        /// A product name equal to this is not looked up in the modules DB.
        /// </summary>
        private String karkomStr = "Karkom";

        private String mDvpStr = "CNL_MiniDVP";// By default for miniDVP the project name is CNL_MiniDVP
        /// <summary>
        /// Reset to ModulsDB.xml in the current directory at the start of each DetectPlatform,
        /// before ReadBoardInfo uses it for the board-name lookup.
        /// </summary>
        private String pathToXmlDB;
        // CTOR
        public PlatformTypeDetection(String deviceId)
        {
            // Can throw when no deviceId is given and no ThumbKing device is connected.
            Init(deviceId);
        }

        public PlatformTypeDetection() : this(null)
        {
        }

        #region DetectPlatform


        /// <summary>
        /// This method provides the information about platform.
        /// </summary>
        /// <returns>>Platform instance; otherwise - null</returns>
        public PlatformObject DetectPlatform(bool forceDetection)
        {
            // Any exception below is rethrown as a new Exception that keeps only the original
            // message; the finally block runs on every path.
            try
            {
                pathToXmlDB = Path.Combine(Paths.CurrentDirectory, "ModulsDB.xml");
                PlatformObject platformProperty = null;
                // Getting a path to the latest detected platform type
               
                String pathToLatestPlatformFile = Configurations.StaticPath;
               
                // When this saved config loads, the hardware steps are skipped; on a fresh
                // instance xmlFileName is still empty, so that config is returned as is.
                if (File.Exists(pathToLatestPlatformFile) && forceDetection == false)
                {
                    // Trying to read the latest detected platform data
                    platformProperty = ReadLatestConfig(pathToLatestPlatformFile);
                }

                if (platformProperty == null)
                {
                    // Example: deviceId "TK_mDVP_2" lowercases to contain "mdvp", so both names
                    // become "CNL_MiniDVP", which ConvertStringToPlatformType turns into
                    // Platforms.MiniDVP_CNL.
                    if (deviceId != null && deviceId.ToLower().Contains("mdvp"))//if opened interface is maDpv
                    {
                        xmlFileName = mDvpStr;
                        productName = mDvpStr;
                    }
                    else // if different interface opened
                    {
                        // Empty when the USB FRU read fails or has no "Board Product Name" field,
                        // and only then does the slower CPU probing run.
                        productName = GetProductNameFromDiskOnKey();
                        if (String.IsNullOrEmpty(productName))
                        {
                            // The host interface must be discovered before the thread starts,
                            // because GetProbe and the board detection both read
                            // _actualHostInterface.
                            DalAssembliesResolver.AssembliesResolver();
                            _actualHostInterface = HInterfaceFactory.AutoProbeTypeDiscover();
                            // reset the operationCompleted to it's default state
                            operationCompletedEvent.Reset();

                            // ReadBoardInfo sets the event in its finally block, so the wait ends
                            // early whether probing succeeds or fails; the wait's return value is
                            // not checked.
                            Thread otherThread = new Thread(ReadBoardInfo);
                            otherThread.Start();
                            // wait for operation completed signal within 45 secs
                            // if timeout occurs, detection goes on without the board info
                           
                            operationCompletedEvent.WaitOne(45000);
                        }
                        // Karkom and empty names keep the current xmlFileName; the static
                        // PathToXmlDB is set right before the lookup that depends on it.
                        if (!(String.IsNullOrEmpty(productName)) && productName != karkomStr)
                        {
                            ModulesDBMaster.PathToXmlDB = pathToXmlDB;
                            xmlFileName = ModulesDBMaster.GetTtkXmlFileName(productName);
                        }
                    }
                }

                // Only a known XML file name leads to saving and loading; otherwise
                // platformProperty stays as the saved config or null.
                if (!(String.IsNullOrEmpty(xmlFileName)))
                {
                    try
                    {
                        // Example: xmlFileName "Icl" stores Platforms.Icl, and any name outside
                        // the switch stores MSFF; a failure anywhere in this block is swallowed,
                        // so the XML load below still runs.
                        var latestPlatform = Configurations.LoadConfigurations();
                        latestPlatform.LatestPlatform = ConvertStringToPlatformType(xmlFileName);
                        latestPlatform.BoardName = productName;
                        latestPlatform.IsDefault = false;
                        Configurations.SaveConfigurationsToFile(latestPlatform);

                        // this file used by other GUIs
                        StreamWriter sw = new StreamWriter("LatestDetectedPlatformType.XML", false);
                        // Example: productName "bxt_p_rvp" writes "BXT_P"; a null productName
                        // gives a null node name, and nothing is written to the file.
                        sw.Write(ConvertPlatformTypeToNodeName(productName));
                        sw.Close();
                    }
                    catch { }

                    IConfigManager configManager = ConfigManagerInterfaceControl.GetXmlInterface();
                    // Getting the platform type data
                    platformProperty = configManager.Load(Path.Combine(pathToXmlConfig, $"{xmlFileName}.XML"));
                    if (string.IsNullOrEmpty(platformProperty.BoardName))
                        platformProperty.BoardName = productName;
                    platformProperty.XmlFileName = xmlFileName;
                }
                // Also covers forced detection that found nothing: the saved platform is still
                // returned when its file exists, otherwise the result is null.
                if (platformProperty == null && File.Exists(pathToLatestPlatformFile))
                    platformProperty = ReadLatestConfig(pathToLatestPlatformFile);

                return platformProperty;
            }
            catch (Exception ex)
            {
                // Throwing the exception
                throw new Exception("Failed to detect the platform. Make sure the platform is ON or provide XML file. " + ex.Message);
            }
            finally
            {
                if (i2cInterface != null) i2cInterface.Close();
            }
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively against six names; null, empty or any
        /// other name gives MSFF. Note that "CNL_MiniDVP" maps to Platforms.MiniDVP_CNL.
        /// </summary>
        public static Platforms ConvertStringToPlatformType(String platform)
        {
            Platforms platformType = Platforms.MSFF;
            if (!String.IsNullOrEmpty(platform))
            {
                switch (platform)
                {
                    case "BxtVV":
                        {
                            platformType = Platforms.BxtVV;
                            break;
                        }
                    case "Karkom":
                        {
                            platformType = Platforms.Karkom;
                            break;
                        }
                    case "MiniPort80_smbus":
                        {
                            platformType = Platforms.MiniPort80_smbus;
                            break;
                        }
                    case "BXT_P":
                        {
                            platformType = Platforms.BXT_P;
                            break;
                        }
                    case "CNL_MiniDVP":
                        {
                            platformType = Platforms.MiniDVP_CNL;
                            break;
                        }
                    case "Icl":
                        {
                            platformType = Platforms.Icl;
                            break;
                        }
                }
            }
            return platformType;
        }

        #endregion DetectPlatform

        #region Private Methods
        /// <summary>
        /// Runs on the background thread: CPUID and IDCODE give a CPU dev ID, the modules DB gives
        /// linked dev IDs, board detection picks one, and that ID gives the board name. It returns
        /// early when no CPU dev ID matches, and any exception leaves productName unchanged; the
        /// finally still releases the waiting caller in both cases.
        /// </summary>
        private void ReadBoardInfo()
        {
            try
            {
                IProbeCPUInterface probe = GetProbe();
                string cpuId = GetCPUId(probe);
                string actualidcode = GetCPUIdCode(probe);
                string cpuDevID = GetCPUDevId(actualidcode, cpuId);
                if (String.IsNullOrEmpty(cpuDevID)) return;

                List<LinkTo> linkTo = ModulesDBMaster.GetLinkTo(cpuDevID, cpuId);
                string[] linkToDevIDList = ModulesDBMaster.GetLinkToDevIDList(cpuDevID, linkTo);

                string devId = StartSvCrbRecognizationProcess(linkToDevIDList);
                productName = ModulesDBMaster.GetBoardName(devId, pathToXmlDB);
            }
            catch (Exception)
            {
            }
            finally
            {
                // notifying about detection thread completed!
                operationCompletedEvent.Set();
            }
        }

        /// <summary>
        /// Opens the discovered host interface and lets SvCrbDetection choose among the candidate
        /// dev IDs; ReadBoardInfo passes the returned ID to GetBoardName.
        /// </summary>
        private String StartSvCrbRecognizationProcess(String[] linkToDevID)
        {
            IHostInterface hostInterface = null;
            SvCrbDetection svCrbDetection = null;

            hostInterface = HInterfaceFactory.OpenInterface(_actualHostInterface);
            svCrbDetection = new SvCrbDetection(hostInterface, new stlibs.stlibs());

            return svCrbDetection.DetectBoard(linkToDevID);
        }

        /// <summary>
        /// ThumbKing uses the IPC probe and XDP the ITP probe; every other interface type,
        /// including OSInfo, reads the host CPU.
        /// </summary>
        private IProbeCPUInterface GetProbe()
        {
            IProbeCPUInterface probe = null;
            if (_actualHostInterface == HostInterfaceType.ThumbKing)
            {
                probe = ProbeCPUInterfaceControl.GetIpcProbe();
            }
            else if (_actualHostInterface == HostInterfaceType.XDP)
            {
                probe = ProbeCPUInterfaceControl.GetItpProbe();
            }
            else
            {
                probe = ProbeCPUInterfaceControl.GetHostCPU();
            }
            return probe;
        }

        /// <summary>
        /// CPUID leaf 1 is formatted as uppercase hex with no prefix; a null probe gives an empty
        /// string, which makes GetCPUDevId return empty.
        /// </summary>
        private string GetCPUId(IProbeCPUInterface probe)
        {
            String cpuId = String.Empty;
            if (probe != null)
            {
                cpuId = probe.ReadCPUID(1, uint.MaxValue).ToString("X");
            }
            return cpuId;
        }

        /// <summary>
        /// OSInfo and a null probe give an empty IDCODE. Otherwise the first device's IDCODE goes
        /// through Converter.Remove0x and, if longer than two characters, loses its first two.
        /// Example: "AB1234" becomes "1234". An empty device list throws here, and ReadBoardInfo
        /// catches it.
        /// </summary>
        private string GetCPUIdCode(IProbeCPUInterface probe)
        {
            String actualidcode = String.Empty;
            String idCode = String.Empty;
            if (_actualHostInterface == HostInterfaceType.OSInfo)
            {
                return String.Empty;
            }
            if (probe == null)
                return string.Empty;
            else
            {
                IList<Device> probeDevices = probe.GetDevices();
                idCode = Converter.Remove0x(probeDevices[0].Idcode);
                if (!string.IsNullOrEmpty(idCode) && idCode.Length > 2)
                {
                    actualidcode = idCode.Remove(0, 2);
                }
                return actualidcode;
            }

        }

        /// <summary>
        /// Tests each CPU dev ID from the modules DB against the cpuid in its "details" section. An
        /// ID that also equals the IDCODE is returned at once; otherwise the last matching ID wins.
        /// Example: with A and C matching, IDCODE "A" returns A, and an empty IDCODE returns C.
        /// </summary>
        private String GetCPUDevId(String actualidcode, String cpuID)
        {
            if (String.IsNullOrEmpty(cpuID))
                return String.Empty;

            List<String> itemsList = ModulesDBMaster.GetCPUHtypeDevId();
            string devId = String.Empty;
            foreach (String item in itemsList)
            {
                bool isMatchFound = ModulesDBMaster.IsSectionExists(item + "//details", cpuID, "cpuid");

                if (isMatchFound)
                {
                    devId = item;
                    if (!string.IsNullOrEmpty(actualidcode) && actualidcode.Equals(item))
                        return item;
                }
            }
            return devId;
        }

        /// <summary>
        /// Works on the upper-cased name, and order decides ties: "BXT_P" is tested before "BXT",
        /// so "bxt_p_x" gives BXT_P, and SKL beats every later check. Null or empty input gives
        /// null, and no match gives an empty string.
        /// </summary>
        private string ConvertPlatformTypeToNodeName(string platformName)
        {
            if (String.IsNullOrEmpty(platformName)) return null;

            string nodeName = string.Empty;
            platformName = platformName.ToUpper();
            if (platformName.Contains("SKL"))
                nodeName = "SKL";
            else
            {
                if (platformName.Contains("CNL"))
                    nodeName = "CNL";
                else
                {
                    if (platformName.Contains("BXT_P"))
                        nodeName = "BXT_P";
                    else
                    {
                        if (platformName.Contains("BXT"))
                            nodeName = "BXT";
                        else
                        {
                            if (platformName.Contains("KBL")) nodeName = "KBL";
                        }
                    }
                }
            }
            return nodeName;
        }

        /// <summary>
        /// The config folder is set first so that later loads resolve. A missing deviceId is
        /// replaced by the first connected ThumbKing device. When none is connected, the exception
        /// message says whether a TTK2BiosProgrammer process is running.
        /// </summary>
        private void Init(String deviceId)
        {
            pathToXmlConfig = Path.Combine(Paths.CurrentDirectory, "Xml Configurations");
            this.deviceId = deviceId;
            // Checking whether device ID is set
            if (string.IsNullOrEmpty(deviceId))
            {
                List<String> connectedThumbkingDevices = HardwareDeviceManagerInterfaceControl.GetConnectedThumbkingDevices();
                if (connectedThumbkingDevices == null || connectedThumbkingDevices.Count == 0)
                {
                    System.Diagnostics.Process[] uartprocess = System.Diagnostics.Process.GetProcessesByName("TTK2BiosProgrammer");
                    if (uartprocess.Length == 0)
                        throw new Exception("PlatformTypeDetection.Init Failed to detect ThumbKing device.\nMake sure that thumbking is connected ");
                    else
                        throw new Exception("PlatformTypeDetection.Init Failed to detect ThumbKing device.\n open instance of BIOS programmer detected");
                }
                this.deviceId = connectedThumbkingDevices[0];
            }

        }

        private String GetProductNameFromDiskOnKey()
        {
            String productNameDOK = String.Empty;
            try
            {
                // The first "Board Product Name" field read through the USB FRU is used; any
                // exception is swallowed and gives an empty string.
                IFruEEprom fruEEprom = Intel.SSR.Hardware.Fru.Factory<IFruEEprom>.Create<FruUsb>();
                List<FruRetType> boardInfo = fruEEprom.ReadBoarInfoArea();
                foreach (FruRetType ret in boardInfo)
                {
                    if (ret.FieldName == "Board Product Name")
                    {
                        productNameDOK = ret.Sstring;
                        break;
                    }
                }
            }
            catch { }
            return productNameDOK;
        }

        /// <summary>
        /// Reading FRU using two slave addresses
        /// </summary>
        private void ReadFru()
        {
            try
            {
                // Trying to read FRU by primery slave address
                ReadFru(0xac);

                // Try to read FRU only if the previos try failed
                if (string.IsNullOrEmpty(productName))
                    ReadFru(0xae);

                if (!String.IsNullOrEmpty(productName) && productName.ToLower().Contains("karkom"))
                {
                    xmlFileName = karkomStr;
                    productName = karkomStr;
                }
            }
            catch
            {
                productName = null;
                xmlFileName = null;
            }
            finally
            {
                // notifying about detection thread completed!
                operationCompletedEvent.Set();
            }
        }

        private void ReadFru(Byte address)
        {
            try
            {
                Byte[] content = null;

                i2cInterface = I2CInterfaceFactory.OpenInterfaceXdp();
                IEEpromI2c eepromI2C = Intel.SSR.Hardware.EEproms.Factory<IEEpromI2c>.Create<I2CPriOneByteOffset>(address, i2cInterface);
                IFruEEprom fruEeprom = Intel.SSR.Hardware.Fru.Factory<IFruEEprom>.Create<FruEEpromI2c>(eepromI2C);
                content = fruEeprom.ReadRawFruContent();
                FruFile fru = new FruFile();
                fru.Load(content);

                productName = fru.GetBoardInfoAreaBoardProductName().Sstring;
            }
            catch
            {
                productName = null;
                xmlFileName = null;
            }
        }

        // On SKL+ FRU does not exist so now reading from PSS
        private void ReadPss()
        {
            try
            {
                i2cInterface = I2CInterfaceFactory.OpenIPCInteface(0);
                Pss pss = new Pss(i2cInterface, AccessType.IPC, 0xDC);
                productName = pss.ReadPssField(PssFieldTypes.PlatformName).FieldValue;
            }
            catch
            {
                productName = null;
                xmlFileName = null;
            }
            finally
            {
                // notifying about detection thread completed!
                operationCompletedEvent.Set();
            }
        }

        /// <summary>
        /// pathToLatestFile is only checked for existence; the platform comes from
        /// Configurations.LoadConfigurations, and its enum name picks "&lt;name&gt;.XML". When that
        /// file is missing, MiniPort80_smbus.XML is loaded instead, but XmlFileName still gets the
        /// saved enum name. Any exception returns null.
        /// </summary>
        private PlatformObject ReadLatestConfig(String pathToLatestFile)
        {
            PlatformObject configInstance = null;
            try
            {
                // Getting the latest detected platform type
                if (File.Exists(pathToLatestFile))
                {
                    string platformType = Platforms.MiniPort80_smbus.ToString();

                    // Reading the latest detected platform type
                    var latestPlatform = Configurations.LoadConfigurations();
                    platformType = latestPlatform.LatestPlatform.ToString();

                    // Getting path to xml config
                    string pathToXmlFile = Path.Combine(pathToXmlConfig, $"{platformType}.XML");
                    // If the latest detected platform xml file doesnt exists - switching to MiniPort80_smbus
                    if (!File.Exists(pathToXmlFile))
                        pathToXmlFile = Path.Combine(pathToXmlConfig, $"{Platforms.MiniPort80_smbus}.XML");

                    // Getting the platform type data
                    IConfigManager configManager = ConfigManagerInterfaceControl.GetXmlInterface();
                    configInstance = configManager.Load(pathToXmlFile);
                    configInstance.XmlFileName = platformType;
                }
            }
            catch
            {
                configInstance = null;
            }
            return configInstance;
        }

        #endregion Private Methods
    }

    #endregion Platform Type Detection Implementation
}
