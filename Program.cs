/*
 * A command-line front end whose first argument picks one job. cpu and gpu print the properties of
 * the helper's models by reflection. ram prints each module's description and value pairs, system
 * prints the four values from SystemValues, and cpubench runs the benchmark and prints its result.
 * ramtest runs the RAM fill test on a second thread while the main thread keeps the shared static
 * RamBench.Globals fields up to date and prints progress. A missing or unknown command prints
 * usage and returns 1; every other path returns 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using CpuBench;
using CpuBench.Models;
using RamBench;
using RamBench.Models;

namespace Hardwarehelpers
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // With no argument the command is empty, so it matches no branch and ends in the usage
            // message with exit code 1.
            string command = args.Length > 0 ? args[0] : string.Empty;
            if (command == "cpu")
            {
                CpuInfoModel info = new Cpu_Info_Helper().GetCpuBasicInfo();
                PrintFields(info);
                // PrintFields skips the property named Advanced, so the nested model is printed by
                // this second call, property by property, and not as one ToString line.
                PrintFields(info.Advanced);
            }
            else if (command == "gpu")
            {
                GpuInfos infos = new Cpu_Info_Helper().GetGpuInfo();
                if (infos.gpus.Count == 0)
                {
                    Console.WriteLine("No graphics card found.");
                }
                foreach (Gpu gpu in infos.gpus)
                {
                    PrintFields(gpu);
                    Console.WriteLine();
                }
            }
            else if (command == "ram")
            {
                foreach (OneRam ram in new RamBenchTest().GetRamInfo().Rams)
                {
                    foreach (ActualInfo actual in ram.RamData)
                    {
                        Console.WriteLine(actual.Description + ": " + actual.Value);
                    }
                    Console.WriteLine();
                }
            }
            else if (command == "system")
            {
                // The code reads the list by position: available, total and used in MB, then CPU
                // percent. A list shorter than four entries throws.
                List<string> values = new RamHelper().SystemValues();
                Console.WriteLine("Available: " + values[0] + " MB");
                Console.WriteLine("Total: " + values[1] + " MB");
                Console.WriteLine("Used: " + values[2] + " MB");
                Console.WriteLine("CPU: " + values[3] + " %");
            }
            else if (command == "cpubench")
            {
                Console.WriteLine("Running the CPU benchmark...");
                PrintFields(new Cpu_Bench_Test().MainTest());
            }
            else if (command == "ramtest")
            {
                // A missing leeway gives 0. A non-numeric one throws FormatException from
                // int.Parse, which nothing here catches.
                RamTest(args.Length > 1 ? int.Parse(args[1]) : 0);
            }
            else
            {
                Console.WriteLine("usage: Hardwarehelpers cpu | gpu | ram | system | cpubench | ramtest [leeway MB]");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Runs ThreadGo1 on its own thread and refreshes Total and Used from SystemValues while it
        /// runs, as the test itself reads them on each pass to know when to stop filling.
        /// </summary>
        public static void RamTest(int leeway)
        {
            RamHelper helper = new RamHelper();
            RamBench.Globals.leeway = leeway;
            // This first refresh fills Total and Used before the test thread starts, so its first
            // pass does not read unset values.
            RefreshRam(helper);
            Thread thread = new Thread(new RamBenchTest().ThreadGo1);
            thread.Start();
            // Nothing waits between passes, so each pass re-reads SystemValues and prints one
            // progress line until ThreadGo1 returns.
            while (thread.IsAlive)
            {
                RefreshRam(helper);
                Console.WriteLine("Used " + RamBench.Globals.Used + " MB of " + RamBench.Globals.Total + " MB, checked " + (RamBench.Globals.goodReturns + RamBench.Globals.errorReturns) + " of " + RamBench.Globals.totalAll);
            }
            Console.WriteLine("Result: " + RamBench.Globals.ramTestResult);
            Console.WriteLine("Good: " + RamBench.Globals.goodReturns);
            Console.WriteLine("Errors: " + RamBench.Globals.errorReturns);
            Console.WriteLine("Total: " + RamBench.Globals.totalAll);
        }

        private static void RefreshRam(RamHelper helper)
        {
            RamBench.Globals.ramss = helper.SystemValues();
            RamBench.Globals.Total = long.Parse(RamBench.Globals.ramss[1]);
            RamBench.Globals.Used = long.Parse(RamBench.Globals.ramss[2]);
            // Integer division truncates the percentage: Used 4096 and Total 6144 give 409600 /
            // 6144 = 66. A Total of 0 throws DivideByZeroException.
            RamBench.Globals.UsedRamPerc = RamBench.Globals.Used * 100 / RamBench.Globals.Total;
        }

        private static void PrintFields(object model)
        {
            foreach (PropertyInfo property in model.GetType().GetProperties())
            {
                if (property.Name != "Advanced")
                {
                    // A null property value prints as an empty string after the colon, because
                    // string concatenation treats null as empty.
                    Console.WriteLine(property.Name + ": " + property.GetValue(model, null));
                }
            }
        }
    }
}
