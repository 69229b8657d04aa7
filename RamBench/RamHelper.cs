/*
 * Samples total CPU use and memory figures and returns them as strings, blocking for about half a
 * second while the CPU counter gathers an interval.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using RamBench.Models;
using System.Diagnostics;
using System.Net.Sockets;
using System.Security.Cryptography;
using Hardwarehelpers;
namespace RamBench
{
    public class RamHelper
    {

        public List<string> SystemValues()
        {
            PerformanceCounter cpuCounter = new PerformanceCounter();
            cpuCounter.CategoryName = "Processor";
            cpuCounter.CounterName = "% Processor Time";
            cpuCounter.InstanceName = "_Total";
            // will always start at 0
            cpuCounter.NextValue();
            // The second NextValue reports the average over this pause, which is why the first
            // call's result is discarded.
            System.Threading.Thread.Sleep(500);
            // now matches task manager reading 
            //cpu Value
            int cpuValue = Convert.ToInt32(cpuCounter.NextValue());
            cpuCounter.Dispose();
            //Ram Available
            PerformanceCounter ramCounter = new PerformanceCounter("Memory", "Available MBytes");

            //Ram Total
            string query = "SELECT Capacity FROM Win32_PhysicalMemory";
            ManagementObjectSearcher search = new ManagementObjectSearcher(query);
            UInt64 tot_size = 0;  // byte size
            ManagementObjectCollection collection = search.Get();
            foreach (ManagementObject item in collection)
            {
                tot_size += Convert.ToUInt64(item.Properties["Capacity"].Value);
                item.Dispose();
            }
            collection.Dispose();
            search.Dispose();
            // Integer division truncates; for example, two 8589934592-byte modules sum to
            // 17179869184 bytes, which gives 16384 MB.
            var tot_size_mb = tot_size / 1024 / 1024; // MB size

            // Counter values are floats, so available and used may print with decimals in the
            // current culture's format.
            string available = ramCounter.NextValue().ToString();
            string total = tot_size_mb.ToString();
            // Reads the counter again, so used MB can differ slightly from the value in available.
            string used = (tot_size_mb - ramCounter.NextValue()).ToString();
            ramCounter.Dispose();
            // The order is fixed: index 0 is available MB, 1 is total MB, 2 is used MB and 3 is
            // CPU percent rounded to an int.
            List<string> ret = new List<string>();
            ret.Add(available);
            ret.Add(total);
            ret.Add(used);
            ret.Add(cpuValue.ToString());
            return ret;
        }
    }
}
