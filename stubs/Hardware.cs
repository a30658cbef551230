// Stand-in for the hardware that the detection talks to: the ThumbKing, XDP and IPC probes, the target
// CPU and board, the disk-on-key, the I2C bus and the PSS chip. None is here: each answers what the
// simulated target holds, as the SSR_SIM_* environment variables describe it (README.md).
using Intel.SSR.Formats.Fru;
using Intel.SSR.Services.I2C;
using System;
using System.Collections.Generic;
using System.IO;

namespace Intel.SSR.Hardware.HardwareDeviceManager
{
    public static class HardwareDeviceManagerInterfaceControl
    {
        /// <summary>
        /// The ids of the connected ThumbKing devices: SSR_SIM_THUMBKINGS, comma-separated.
        /// </summary>
        public static List<String> GetConnectedThumbkingDevices()
        {
            String devices = Environment.GetEnvironmentVariable("SSR_SIM_THUMBKINGS");
            if (String.IsNullOrEmpty(devices)) return new List<String>();
            return new List<String>(devices.Split(','));
        }
    }
}

namespace Intel.SSR.Services.HostInterface
{
    public static class HInterfaceFactory
    {
        /// <summary>
        /// The debug interface found: SSR_SIM_INTERFACE, OSInfo when unset.
        /// </summary>
        public static HostInterfaceType AutoProbeTypeDiscover()
        {
            String type = Environment.GetEnvironmentVariable("SSR_SIM_INTERFACE");
            if (String.IsNullOrEmpty(type)) return HostInterfaceType.OSInfo;
            return Enum.Parse<HostInterfaceType>(type);
        }

        public static IHostInterface OpenInterface(HostInterfaceType type)
        {
            return new SimulatedHostInterface();
        }
    }

    public class SimulatedHostInterface : IHostInterface
    {
        public String ReadBoardId()
        {
            return Environment.GetEnvironmentVariable("SSR_SIM_BOARDID");
        }
    }
}

namespace Intel.SSR.Services.ProbeCPU
{
    public static class ProbeCPUInterfaceControl
    {
        public static IProbeCPUInterface GetIpcProbe()
        {
            return new SimulatedProbe();
        }

        public static IProbeCPUInterface GetItpProbe()
        {
            return new SimulatedProbe();
        }

        public static IProbeCPUInterface GetHostCPU()
        {
            return new SimulatedProbe();
        }
    }

    /// <summary>
    /// A probe on the simulated CPU: its CPUID (leaf 1, the one the target describes) is SSR_SIM_CPUID
    /// in hex, and its one device has the IDCODE SSR_SIM_IDCODE.
    /// </summary>
    public class SimulatedProbe : IProbeCPUInterface
    {
        public uint ReadCPUID(uint leaf, uint thread)
        {
            return Convert.ToUInt32(Environment.GetEnvironmentVariable("SSR_SIM_CPUID"), 16);
        }

        public IList<Device> GetDevices()
        {
            return new List<Device> { new Device { Idcode = Environment.GetEnvironmentVariable("SSR_SIM_IDCODE") } };
        }
    }
}

namespace Intel.SSR.Services.I2C
{
    public static class I2CInterfaceFactory
    {
        public static I2CInterface OpenInterfaceXdp()
        {
            return new SimulatedI2C();
        }

        public static I2CInterface OpenIPCInteface(int index)
        {
            return new SimulatedI2C();
        }
    }

    /// <summary>
    /// The simulated I2C bus: every EEPROM on it holds the FRU image at SSR_SIM_FRU.
    /// </summary>
    public class SimulatedI2C : I2CInterface
    {
        public Byte[] WriteRead(Byte address, Byte[] write, int readCount)
        {
            Byte[] image = File.ReadAllBytes(Environment.GetEnvironmentVariable("SSR_SIM_FRU"));
            Byte[] read = new Byte[readCount];
            Array.Copy(image, write[0], read, 0, Math.Min(readCount, image.Length - write[0]));
            return read;
        }

        public void Close()
        {
        }
    }
}

namespace Intel.SSR.Hardware.Fru
{
    /// <summary>
    /// The FRU on the disk-on-key: the image at SSR_SIM_FRU; no disk-on-key when unset.
    /// </summary>
    public class FruUsb : IFruEEprom
    {
        public List<FruRetType> ReadBoarInfoArea()
        {
            FruFile fru = new FruFile();
            fru.Load(ReadRawFruContent());
            return fru.GetBoardInfoArea();
        }

        public Byte[] ReadRawFruContent()
        {
            return File.ReadAllBytes(Environment.GetEnvironmentVariable("SSR_SIM_FRU"));
        }
    }
}

namespace Intel.SSR.Hardware.Pss
{
    public enum AccessType
    {
        IPC
    }

    public enum PssFieldTypes
    {
        PlatformName
    }

    public class PssField
    {
        public String FieldValue { get; set; }
    }

    /// <summary>
    /// The PSS chip: a field's value is SSR_SIM_PSS_ and the field's name.
    /// </summary>
    public class Pss
    {
        public Pss(I2CInterface i2c, AccessType accessType, int address)
        {
        }

        public PssField ReadPssField(PssFieldTypes field)
        {
            return new PssField { FieldValue = Environment.GetEnvironmentVariable("SSR_SIM_PSS_" + field) };
        }
    }
}
