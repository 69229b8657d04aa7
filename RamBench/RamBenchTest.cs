using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using RamBench.Models;
using System.Net.Sockets;
using System.Security.Cryptography;
using Hardwarehelpers;

namespace RamBench
{
    public class RamBenchTest
    {
        /// <summary>
        /// Builds one OneRam per Win32_PhysicalMemory instance holding every WMI property name and
        /// value as text.
        /// </summary>
        public RamInfoModel GetRamInfo()
        {
            RamInfoModel model = new RamInfoModel();

            ManagementClass mClass = new ManagementClass("Win32_PhysicalMemory");
            ManagementObjectCollection collection = mClass.GetInstances();

            if (collection != null)
            {
                foreach (ManagementObject one in collection)
                {
                    OneRam oneInfo = new OneRam();
                    foreach (PropertyData info in one.Properties)
                    {
                        var actual = new ActualInfo();
                        string description = info.Name;
                        actual.Description = description;
                        // A null WMI value leaves Value as the empty string set by ActualInfo.
                        if (info.Value != null)
                        {
                            string value = info.Value.ToString();
                            actual.Value = value;
                        }
                        oneInfo.RamData.Add(actual);
                    }
                    model.Rams.Add(oneInfo);
                    one.Dispose();
                }
                collection.Dispose();
            }
            mClass.Dispose();
            return model;
        }

        /// <summary>
        /// Fills memory with nested arrays until Total minus leeway no longer exceeds Used, then
        /// walks every stored entry and counts those whose first element prints as "A".
        /// </summary>
        public void ThreadGo1()
        {
            try
            {
                
                // A leeway of zero is taken as unset; with 384, a Total of 8192 stops filling once
                // Used reaches 7808.
                if (Globals.leeway == 0)
                {                    
                    Globals.leeway = 384;
                }                
                // Counters are reset before filling so a second run does not add to the previous
                // totals.
                Globals.totalAll = 1;
                Globals.errorReturns = 0;
                Globals.goodReturns = 0;
                
                List<string> ram = new List<string>();
                ram.Add("A");

                Object[] ramtestingAString = ram.ToArray();
                Object[] whArray = new object[ramtestingAString.Length];
                for (int j = 0; j < ramtestingAString.Length; j++)
                {
                    whArray[j] = Convert.ChangeType(ramtestingAString[j], typeof(String));
                }
                Object[] toRamtest = whArray;
                var heh1 = new List<Object>();
                var heh2 = new List<Object>();
                var heh3 = new List<Object>();
                var heh4 = new List<Object>();
                var heh5 = new List<Object>();
                var heh6 = new List<Object>();
                while (true)
                {
                    toRamtest[0] = "A";
                    // Total and Used are read on each pass and are not updated here, so the loop
                    // only stops if another thread refreshes them; Convert.ToInt32 throws on
                    // values above int.MaxValue, which ends the test with -1.
                    if (Convert.ToInt32(Globals.Total) - Globals.leeway > Convert.ToInt32(Globals.Used))
                    {
                        int ss = 0;
                        try
                        {
                            // The checks run in order so ss ends as the highest full list, and
                            // each new entry goes to the list after it; six lists cap the total
                            // near 6 x 134000000 entries.
                            if (heh1.Count > 134000000) { ss = 1; }
                            if (heh2.Count > 134000000) { ss = 2; }
                            if (heh3.Count > 134000000) { ss = 3; }
                            if (heh4.Count > 134000000) { ss = 4; }
                            if (heh5.Count > 134000000) { ss = 5; }
                            if (heh6.Count > 134000000) { ss = 6; }
                        }
                        catch
                        {

                        }
                        if (ss == 0)
                        {
                            heh1.Add(toRamtest);
                        }
                        if (ss == 1)
                        {
                            heh2.Add(toRamtest);
                        }
                        if (ss == 2)
                        {
                            heh3.Add(toRamtest);
                        }
                        if (ss == 3)
                        {
                            heh4.Add(toRamtest);
                        }
                        if (ss == 4)
                        {
                            heh5.Add(toRamtest);
                        }
                        if (ss == 5)
                        {
                            heh6.Add(toRamtest);
                        }
                        // All six lists are past the cap, so filling stops even though memory is
                        // still below the margin.
                        if (ss == 6)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                    // Each pass wraps the previous array as element 0 of a new one, so every
                    // stored array is distinct and only the first holds the string.
                    toRamtest = new object[] { toRamtest };
                }
                long h1C = heh1.Count;
                long h2C = heh2.Count;
                long h3C = heh3.Count;
                long h4C = heh4.Count;
                long h5C = heh5.Count;
                long h6C = heh6.Count;
                // Computed before the check so progress can be shown as goodReturns plus
                // errorReturns out of totalAll.
                Globals.totalAll = h1C + h2C + h3C + h4C + h5C + h6C;
                int ih = 0;
                if (h1C > 0)
                {
                    foreach (Object[] xx in heh1)
                    {
                        ih++;
                        // Only the first array stored holds "A" at index 0; every later one holds
                        // an array whose ToString is the type name, so it is counted under
                        // errorReturns.
                        if (xx[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        // Sleeps 1 ms every few thousand entries to yield the CPU; ih carries over
                        // between lists, so after the first list a later threshold may be hit late
                        // or missed.
                        if (ih == 3501)
                        {
                            ih = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (h2C > 0)
                {
                    foreach (Object[] xx in heh2)
                    {
                        ih++;
                        if (xx[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (ih == 4500)
                        {
                            ih = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (h3C > 0)
                {
                    foreach (Object[] xx in heh3)
                    {
                        ih++;
                        if (xx[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (ih == 5000)
                        {
                            ih = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (h4C > 0)
                {
                    foreach (Object[] xx in heh4)
                    {
                        ih++;
                        if (xx[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (ih == 5000)
                        {
                            ih = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (h5C > 0)
                {
                    foreach (Object[] xx in heh5)
                    {
                        ih++;
                        if (xx[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (ih == 5000)
                        {
                            ih = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (h6C > 0)
                {
                    foreach (Object[] xx in heh6)
                    {
                        ih++;
                        if (xx[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (ih == 5000)
                        {
                            ih = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                heh1.Clear();
                heh2.Clear();
                heh3.Clear();
                heh4.Clear();
                heh5.Clear();
                heh6.Clear();
                heh6.Clear();
                Globals.ramTestResult = 1;
            }
            catch
            {
                // Any exception, including OutOfMemoryException while filling, ends the test with
                // -1 and the counters keep their partial values.
                Globals.ramTestResult = -1;
            }
            finally
            {
                // Runs even on failure so the filled lists can be reclaimed at once.
                GC.Collect();
            }
         
        }
    }
}
