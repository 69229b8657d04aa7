/*
 * Collects hardware details through WMI queries and the registry. GetGpuInfo maps each
 * Win32_VideoController row to a Gpu. GetCpuBasicInfo fills a CpuInfoModel from Win32_Processor
 * and then Win32_CacheMemory, using the two private helpers for the OS name and the installed RAM.
 * Each searcher, collection and row is disposed after use.
 */
using CpuBench.Models;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;

namespace CpuBench
{
    public class Cpu_Info_Helper
    {
        public GpuInfos GetGpuInfo()
        {
            // There is no try/catch here, so a WMI failure reaches the caller. In that case the
            // disposals below are skipped.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
            GpuInfos gpus = new GpuInfos();
            ManagementObjectCollection collection = searcher.Get();
            foreach (ManagementObject mo in collection)
            {
                Gpu gpu = new Gpu();
                // A property that is missing or null keeps the empty-string default from Gpu.
                if (mo["Name"] != null)
                {
                    gpu.Name = mo["Name"].ToString();
                }
                if (mo["DeviceID"] != null)
                {
                    gpu.DeviceID = mo["DeviceID"].ToString();
                }
                if (mo["AdapterRAM"] != null)
                {
                    // Converts bytes to whole megabytes by integer division. For example,
                    // 4294967296 bytes becomes 4096 MB.
                    gpu.AdapterRAM = (Convert.ToInt64(mo["AdapterRAM"]) / 1024 / 1024).ToString() + " MB";
                }
                if (mo["AdapterDACType"] != null)
                {
                    gpu.AdapterDACType = mo["AdapterDACType"].ToString();
                }
                if (mo["InstalledDisplayDrivers"] != null)
                {
                    gpu.InstalledDisplayDrivers = mo["InstalledDisplayDrivers"].ToString();
                }
                if (mo["DriverVersion"] != null)
                {
                    gpu.DriverVersion = mo["DriverVersion"].ToString();
                }
                if (mo["VideoProcessor"] != null)
                {
                    gpu.VideoProcessor = mo["VideoProcessor"].ToString();
                }
                if (mo["VideoArchitecture"] != null)
                {
                    gpu.VideoArchitecture = mo["VideoArchitecture"].ToString();
                }
                if (mo["VideoMemoryType"] != null)
                {
                    gpu.VideoMemoryType = mo["VideoMemoryType"].ToString();
                }
                gpus.gpus.Add(gpu);
                mo.Dispose();
            }
            collection.Dispose();
            searcher.Dispose();
            return gpus;
        }

        public CpuInfoModel GetCpuBasicInfo()
        {
            CpuInfoModel info = new CpuInfoModel();
            // Any exception, including ToString on a null property value, jumps to the catch.
            // Fields already set keep their values, and Success stays false.
            try
            {
                info.OS = getOSInfo();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Processor");
                ManagementObjectCollection collection = searcher.Get();
                // With more than one processor row, each later row overwrites the values from the
                // one before.
                foreach (ManagementObject mo in collection)
                {
                    foreach (PropertyData property in mo.Properties)
                    {
                        // Property names are compared in lower case, so the match does not depend
                        // on how WMI capitalizes them.
                        if (property.Name.ToLower() == "addresswidth")
                        {
                            info.Advanced.AddressWidth = property.Value.ToString();
                        }
                        else if (property.Name.ToLower() == "caption")
                        {
                            info.Advanced.Family = property.Value.ToString();
                        }
                        else if (property.Name.ToLower() == "l2cachesize")
                        {
                            info.Advanced.CacheL2 = property.Value.ToString();
                        }
                        else if (property.Name.ToLower() == "l3cachesize")
                        {
                            info.Advanced.CacheL3 = property.Value.ToString();
                        }
                        else if (property.Name.ToLower() == "manufacturer")
                        {
                            info.CpuManufacturer = property.Value.ToString();
                            // The raw vendor string is cut down to one of three labels, and
                            // CpuType is set to the matching code.
                            if (info.CpuManufacturer.ToLower().Contains("intel"))
                            {
                                info.CpuManufacturer = "Intel";
                                info.CpuType = 1;
                            }
                            else if (info.CpuManufacturer.ToLower().Contains("amd"))
                            {
                                info.CpuManufacturer = "AMD";
                                info.CpuType = 2;
                            }
                            else
                            {
                                info.CpuManufacturer = "other";
                                info.CpuType = 3;
                            }
                        }
                        else if (property.Name.ToLower() == "maxclockspeed")
                        {
                            info.CpuClockSpeed = property.Value.ToString() + " Mhz";
                        }
                        else if (property.Name.ToLower() == "name")
                        {
                            info.CpuModel = property.Value.ToString();
                        }
                        else if (property.Name.ToLower() == "numberofcores")
                        {
                            info.CoreCount = property.Value.ToString();
                        }
                        else if (property.Name.ToLower() == "numberoflogicalprocessors")
                        {
                            info.ThreadCount = property.Value.ToString();
                        }
                        // This is a fallback. It only applies while ThreadCount is still the "NA"
                        // default, so if numberoflogicalprocessors came earlier in the
                        // enumeration, this value is ignored.
                        if (info.ThreadCount == "NA" && property.Name.ToLower() == "threadcount")
                        {
                            info.ThreadCount = property.Value.ToString();
                        }
                    }
                    mo.Dispose();
                }
                collection.Dispose();
                searcher.Dispose();
                // The search variables are reused for a second query over the cache entries.
                searcher = new ManagementObjectSearcher("select * from Win32_CacheMemory");
                collection = searcher.Get();
                foreach (ManagementObject mo in collection)
                {
                    // The flags are reset for each cache entry. The level must appear before
                    // maxcachesize in the property enumeration, or that entry's size is skipped.
                    bool isL3 = false;
                    bool isL4 = false;
                    foreach (PropertyData property in mo.Properties)
                    {
                        if (property.Name.ToLower() == "level")
                        {
                            if (property.Value.ToString() == "3")
                            {
                                isL3 = true;
                                isL4 = false;
                            }
                            else if (property.Value.ToString() == "4")
                            {
                                isL3 = false;
                                isL4 = true;
                            }
                        }
                        if ((property.Name.ToLower() == "maxcachesize") && isL3 == true)
                        {
                            info.Advanced.CacheL1 = property.Value.ToString();
                        }
                        // A level-4 entry replaces any CacheL2 value already taken from
                        // Win32_Processor.
                        if ((property.Name.ToLower() == "maxcachesize") && isL4 == true)
                        {
                            info.Advanced.CacheL2 = property.Value.ToString();
                        }
                    }
                    mo.Dispose();
                }
                collection.Dispose();
                searcher.Dispose();
                // This runs last, so a failure in either earlier query leaves TotalSystemRam at
                // "NA".
                info.TotalSystemRam = getTotalRam();
                info.Success = true;
            }
            catch
            {
                info.Success = false;
            }

            return info;
        }

        private string getOSInfo()
        {
            try
            {
                // This reads the product name from the 32-bit registry view. GetValue returns null
                // when the key is missing, and a non-string value makes the cast throw, which
                // returns "NA".
                string productName = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows NT\CurrentVersion", "ProductName", null);

                // If the value is null, the result is a single space.
                return " " + productName;
            }
            catch
            {
                return "NA";
            }
        }



        private string getTotalRam()
        {
            try
            {
                string query = "SELECT Capacity FROM Win32_PhysicalMemory";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                ulong totalMemory = 0;
                ManagementObjectCollection collection = searcher.Get();
                // Adds up the Capacity, in bytes, of every memory module.
                foreach (ManagementObject item in collection)
                {
                    totalMemory += Convert.ToUInt64(item.Properties["Capacity"].Value);
                    item.Dispose();
                }
                collection.Dispose();
                searcher.Dispose();
                // For example, two 8589934592-byte modules total 17179869184 bytes, which is 16384
                // MB.
                ulong result = totalMemory / 1024 / 1024;
                return result.ToString() + " MB";
            }
            catch
            {
                return "NA";
            }
        }
    }
}
