/*
 * Reads installed memory module details through WMI and runs a memory fill test. GetRamInfo turns
 * each Win32_PhysicalMemory instance into a OneRam of name-value pairs. ThreadGo1 keeps adding
 * small arrays to up to six lists while Globals.Total minus Globals.leeway stays above
 * Globals.Used. It then walks every stored entry to check that it still holds "A", tallying the
 * results and its outcome flag in the static Globals class.
 */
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
        /// Copies every property of each Win32_PhysicalMemory instance, by name, into an
        /// ActualInfo; a property whose value is null keeps the empty Value from the constructor.
        /// If no modules are reported, Rams comes back empty.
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
                        actual.Description = info.Name;
                        if (info.Value != null)
                        {
                            actual.Value = info.Value.ToString();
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
        /// Fills memory until the margin check fails or all six lists pass 134000000 entries, then
        /// reads every entry back. An exception lands in the catch and sets ramTestResult to -1,
        /// leaving the counters where they stood; examples are running out of memory while a list
        /// grows, or Convert.ToInt32 overflowing on a Total or Used beyond the int range.
        /// </summary>
        public void ThreadGo1()
        {
            try
            {
                
                // A zero margin is treated as unset and replaced with 384, in the same units as
                // Total and Used; any other value set beforehand is kept.
                if (Globals.leeway == 0)
                {                    
                    Globals.leeway = 384;
                }                
                // totalAll sits at 1 during the fill until the real entry count replaces it.
                Globals.totalAll = 1;
                Globals.errorReturns = 0;
                Globals.goodReturns = 0;
                
                List<string> ram = new List<string>();
                ram.Add("A");

                // ToArray yields a string array; copying it into a new object[] gives an array
                // whose element type is object, like every later entry.
                Object[] ramtestingAString = ram.ToArray();
                Object[] firstEntry = new object[ramtestingAString.Length];
                for (int j = 0; j < ramtestingAString.Length; j++)
                {
                    firstEntry[j] = ramtestingAString[j];
                }
                Object[] toRamtest = firstEntry;
                var entries1 = new List<Object>();
                var entries2 = new List<Object>();
                var entries3 = new List<Object>();
                var entries4 = new List<Object>();
                var entries5 = new List<Object>();
                var entries6 = new List<Object>();
                // Each pass reads Globals.Total and Globals.Used afresh; this method never changes
                // them, so unless something else does, only a full sixth list ends the loop.
                while (true)
                {
                    // Overwriting the only slot of the array wrapped at the end of the last pass
                    // means each stored entry is its own one-element array holding "A", not a
                    // nested chain.
                    toRamtest[0] = "A";
                    // Example: with Total 16384, leeway 384 and Used 15000, the check is 16000 >
                    // 15000, so another entry is added; once Used reaches 16000 the loop breaks.
                    if (Convert.ToInt32(Globals.Total) - Globals.leeway > Convert.ToInt32(Globals.Used))
                    {
                        int lastFull = 0;
                        try
                        {
                            // The checks run in order so lastFull ends as the highest full list,
                            // and each new entry goes to the list after it; six lists cap the
                            // total near 6 x 134000000 entries.
                            if (entries1.Count > 134000000) { lastFull = 1; }
                            if (entries2.Count > 134000000) { lastFull = 2; }
                            if (entries3.Count > 134000000) { lastFull = 3; }
                            if (entries4.Count > 134000000) { lastFull = 4; }
                            if (entries5.Count > 134000000) { lastFull = 5; }
                            if (entries6.Count > 134000000) { lastFull = 6; }
                        }
                        catch
                        {

                        }
                        if (lastFull == 0)
                        {
                            entries1.Add(toRamtest);
                        }
                        if (lastFull == 1)
                        {
                            entries2.Add(toRamtest);
                        }
                        if (lastFull == 2)
                        {
                            entries3.Add(toRamtest);
                        }
                        if (lastFull == 3)
                        {
                            entries4.Add(toRamtest);
                        }
                        if (lastFull == 4)
                        {
                            entries5.Add(toRamtest);
                        }
                        if (lastFull == 5)
                        {
                            entries6.Add(toRamtest);
                        }
                        if (lastFull == 6)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                    toRamtest = new object[] { toRamtest };
                }
                // Either break can leave entries in several lists, so all six counts are summed;
                // for example, lists of 134000001 and 500 entries give a totalAll of 134000501.
                long entries1Count = entries1.Count;
                long entries2Count = entries2.Count;
                long entries3Count = entries3.Count;
                long entries4Count = entries4.Count;
                long entries5Count = entries5.Count;
                long entries6Count = entries6.Count;
                Globals.totalAll = entries1Count + entries2Count + entries3Count + entries4Count + entries5Count + entries6Count;
                // An entry counts as good when its first element prints as "A" and as an error
                // otherwise, so without an exception goodReturns + errorReturns ends equal to
                // totalAll.
                int sinceSleep = 0;
                if (entries1Count > 0)
                {
                    foreach (Object[] entry in entries1)
                    {
                        sinceSleep++;
                        if (entry[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        // Sleeps 1 ms every few thousand entries to yield the CPU; sinceSleep
                        // carries over between lists, so after the first list a later threshold
                        // may be hit late or missed.
                        if (sinceSleep == 3501)
                        {
                            sinceSleep = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (entries2Count > 0)
                {
                    foreach (Object[] entry in entries2)
                    {
                        sinceSleep++;
                        if (entry[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        // Later lists sleep every 4500 or 5000 entries rather than 3501; a first
                        // list of 4000 entries sleeps at 3501 and leaves sinceSleep at 499, so the
                        // second list sleeps after 4001 more.
                        if (sinceSleep == 4500)
                        {
                            sinceSleep = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (entries3Count > 0)
                {
                    foreach (Object[] entry in entries3)
                    {
                        sinceSleep++;
                        if (entry[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (sinceSleep == 5000)
                        {
                            sinceSleep = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (entries4Count > 0)
                {
                    foreach (Object[] entry in entries4)
                    {
                        sinceSleep++;
                        if (entry[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (sinceSleep == 5000)
                        {
                            sinceSleep = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (entries5Count > 0)
                {
                    foreach (Object[] entry in entries5)
                    {
                        sinceSleep++;
                        if (entry[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (sinceSleep == 5000)
                        {
                            sinceSleep = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                if (entries6Count > 0)
                {
                    foreach (Object[] entry in entries6)
                    {
                        sinceSleep++;
                        if (entry[0].ToString() == "A")
                        {
                            Globals.goodReturns = Globals.goodReturns + 1;
                        }
                        else
                        {
                            Globals.errorReturns = Globals.errorReturns + 1;
                        }
                        if (sinceSleep == 5000)
                        {
                            sinceSleep = 0;
                            Thread.Sleep(1);
                        }
                    }
                }
                // Clearing drops the references to every stored array before the collection in
                // finally.
                entries1.Clear();
                entries2.Clear();
                entries3.Clear();
                entries4.Clear();
                entries5.Clear();
                entries6.Clear();
                entries6.Clear();
                // Set whenever filling and checking finish without an exception, however many
                // errors were counted.
                Globals.ramTestResult = 1;
            }
            catch
            {
                // The exception is not rethrown; the -1 flag is the only sign of failure.
                Globals.ramTestResult = -1;
            }
            finally
            {
                // Forces a full collection after both success and failure.
                GC.Collect();
            }
         
        }
    }
}
