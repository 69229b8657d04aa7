/*
 * Plain data holders filled by Cpu_Info_Helper. CpuInfoModel and CpuAdvancedInfoModel start every
 * text field at "NA", and Gpu starts at empty strings. Any value a query does not set keeps its
 * default, so callers can show results even after a partial failure. GpuInfos only wraps the list
 * that GetGpuInfo adds to.
 */
using System.Collections.Generic;

namespace CpuBench.Models
{
    public class CpuInfoModel
    {
        public CpuInfoModel()
        {
            // This stays false unless GetCpuBasicInfo finishes every query without throwing.
            Success = false;
            CoreCount = "NA";
            // The exact "NA" string is tested in GetCpuBasicInfo to decide whether the threadcount
            // fallback applies.
            ThreadCount = "NA";
            CpuClockSpeed = "NA";
            CpuManufacturer = "NA";
            CpuModel = "NA";
            // This is created here so GetCpuBasicInfo can write into Advanced without a null
            // check.
            Advanced = new CpuAdvancedInfoModel();
            CpuType = 3; //1=intel 2=amd 3=other
            TotalSystemRam = "NA";
        }
        public bool Success { get; set; }
        public string CpuModel { get; set; }
        public string CpuManufacturer { get; set; }
        public string CpuClockSpeed { get; set; }
        public string CoreCount { get; set; }
        public string ThreadCount { get; set; }
        public string TotalSystemRam { get; set; }
        public CpuAdvancedInfoModel Advanced { get; set; }
        public string OS { get; set; }
        public int CpuType { get; set; }
    }
    public class GpuInfos
    {
        public GpuInfos()
        {
            // The list starts empty, so the caller always gets a list, even when no controller is
            // found.
            gpus = new List<Gpu>();
        }
        public List<Gpu> gpus { get; set; }
    }
    public class Gpu
    {
        public Gpu()
        {
            // Empty strings stand for properties that WMI left null.
            Name = string.Empty;
            DeviceID = string.Empty;
            AdapterDACType = string.Empty;
            AdapterRAM = string.Empty;
            InstalledDisplayDrivers = string.Empty;
            DriverVersion = string.Empty;
            VideoProcessor = string.Empty;
            VideoArchitecture = string.Empty;
            VideoMemoryType = string.Empty;
    }

        public string Name { get; set; }
        public string DeviceID { get; set; }
        public string AdapterRAM { get; set; }
        public string AdapterDACType { get; set; }
        public string InstalledDisplayDrivers { get; set; }
        public string DriverVersion { get; set; }
        public string VideoProcessor { get; set; }
        public string VideoArchitecture { get; set; }
        public string VideoMemoryType { get; set; }
}

    public class CpuAdvancedInfoModel
    {
        public CpuAdvancedInfoModel()
        {
            // Each of these keeps "NA" unless the processor or cache query supplies a value.
            CacheL1 = "NA";
            CacheL2 = "NA";
            CacheL3 = "NA";
            AddressWidth = "NA";
            Family = "NA";
        }
        public string AddressWidth { get; set; }
        public string CacheL1 { get; set; }
        public string CacheL2 { get; set; }
        public string CacheL3 { get; set; }
        public string Family { get; set; }
    }
}
