/*
 * xUnit tests that run each job's helpers against a made-up Linux tree. Host writes path and text
 * pairs under a fresh temp folder and points HOST_ROOT at it, and the WMI and Memory counter
 * replacements read from there. xUnit builds a new class instance per test and disposes it
 * afterwards, so each test's change to HOST_ROOT is undone. The RAM fill test and the CPU
 * benchmark run against the real machine instead, and they check counts kept in static Globals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CpuBench;
using CpuBench.Models;
using Hardwarehelpers;
using RamBench;
using RamBench.Models;
using Xunit;

// The jobs share static Globals, and these tests set HOST_ROOT.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hardwarehelpers.Tests
{
    /// <summary>
    /// Each job run through the first commit's code; the WMI and Memory counter stand-ins read a
    /// made-up machine written to a temp folder and named by HOST_ROOT.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// This is captured when xUnit constructs the instance for each test, so Dispose puts back
        /// whatever HOST_ROOT held before that test changed it.
        /// </summary>
        private readonly string hostRoot = Environment.GetEnvironmentVariable("HOST_ROOT");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOST_ROOT", hostRoot);
        }

        /// <summary>
        /// Writes each path's text under a new temp folder and points HOST_ROOT at it.
        /// </summary>
        private static void Host(params string[] pathsAndTexts)
        {
            // A new Guid-named folder keeps each test's tree apart from the others. The folder is
            // left on disk.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Arguments come in pairs: a path at each even index, its text at the next odd one. An
            // odd count throws IndexOutOfRangeException on i + 1.
            for (int i = 0; i < pathsAndTexts.Length; i += 2)
            {
                string path = Path.Combine(root, pathsAndTexts[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, pathsAndTexts[i + 1]);
            }
            Environment.SetEnvironmentVariable("HOST_ROOT", root);
        }

        private static string Cpuinfo(string vendor)
        {
            string text = string.Empty;
            // There are four blocks numbered 0 to 3, each saying cpu cores 2. Counting the
            // processor lines therefore gives 4 threads while the core count stays 2, which is
            // what the first CPU test expects.
            for (int i = 0; i < 4; i++)
            {
                text += "processor\t: " + i + "\nvendor_id\t: " + vendor + "\ncpu family\t: 6\nmodel\t\t: 158\n"
                    + "model name\t: Intel(R) Core(TM) i5-8250U CPU @ 1.60GHz\nstepping\t: 10\ncpu MHz\t\t: 1800.000\ncpu cores\t: 2\n\n";
            }
            return text;
        }

        /// <summary>
        /// These are two nodes of 4194304 kB and 2097152 kB. They give Capacity 4194304 × 1024 =
        /// 4294967296 bytes and a total of 6291456 kB = 6144 MB.
        /// </summary>
        private static readonly string[] Nodes = new string[]
        {
            "sys/devices/system/node/node0/meminfo", "Node 0 MemTotal:        4194304 kB\nNode 0 MemFree:  1000 kB\n",
            "sys/devices/system/node/node1/meminfo", "Node 1 MemTotal:        2097152 kB\n",
        };

        [Fact]
        public void CpuReadsProcessorCachesAndRam()
        {
            string cache = "sys/devices/system/cpu/cpu0/cache/";
            List<string> tree = new List<string>
            {
                "proc/cpuinfo", Cpuinfo("GenuineIntel"),
                "sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq", "3400000\n",
                cache + "index0/level", "1\n", cache + "index0/size", "32K\n",
                cache + "index1/level", "1\n", cache + "index1/size", "32K\n",
                cache + "index2/level", "2\n", cache + "index2/size", "1024K\n",
                cache + "index3/level", "3\n", cache + "index3/size", "16384K\n",
            };
            tree.AddRange(Nodes);
            Host(tree.ToArray());

            CpuInfoModel info = new Cpu_Info_Helper().GetCpuBasicInfo();

            Assert.True(info.Success);
            Assert.Equal("Intel(R) Core(TM) i5-8250U CPU @ 1.60GHz", info.CpuModel);
            Assert.Equal("Intel", info.CpuManufacturer);
            Assert.Equal(1, info.CpuType);
            // cpuinfo_max_freq holds 3400000 kHz, and dividing by 1000 gives 3400. The processor
            // read prefers this file over the cpu MHz line of 1800.
            Assert.Equal("3400 Mhz", info.CpuClockSpeed);
            Assert.Equal("2", info.CoreCount);
            Assert.Equal("4", info.ThreadCount);
            Assert.Equal("32", info.Advanced.CacheL1);
            Assert.Equal("1024", info.Advanced.CacheL2);
            Assert.Equal("16384", info.Advanced.CacheL3);
            Assert.Equal("Family 6 Model 158 Stepping 10", info.Advanced.Family);
            // The expected total is the sum of both nodes: 4096 + 2048 = 6144 MB.
            Assert.Equal("6144 MB", info.TotalSystemRam);
        }

        [Theory]
        [InlineData("AuthenticAMD", "AMD", 2)]
        [InlineData("CentaurHauls", "other", 3)]
        public void CpuReducesManufacturer(string vendor, string manufacturer, int type)
        {
            Host("proc/cpuinfo", Cpuinfo(vendor));

            CpuInfoModel info = new Cpu_Info_Helper().GetCpuBasicInfo();

            Assert.True(info.Success);
            Assert.Equal(manufacturer, info.CpuManufacturer);
            Assert.Equal(type, info.CpuType);
        }

        [Fact]
        public void CpuFailsWithoutCpuinfo()
        {
            // There is no proc/cpuinfo, so reading the processor throws FileNotFoundException. The
            // assertion expects the helper to report that as Success false rather than let it
            // escape.
            Host(Nodes);

            Assert.False(new Cpu_Info_Helper().GetCpuBasicInfo().Success);
        }

        [Fact]
        public void GpuListsCardsNotConnectors()
        {
            // card0-HDMI-A-1 is dropped because 0-HDMI-A-1 does not parse as a number under
            // NumberStyles.None. Only card0 and card1 remain, as VideoController1 and
            // VideoController2.
            Host("sys/class/drm/card0/device/uevent", "DRIVER=amdgpu\nPCI_ID=1002:73BF\n",
                "sys/class/drm/card0/device/mem_info_vram_total", "4294967296\n",
                "sys/class/drm/card0-HDMI-A-1/status", "connected\n",
                "sys/class/drm/card1/device/uevent", "DRIVER=i915\nPCI_ID=8086:3E92\n");

            List<Gpu> gpus = new Cpu_Info_Helper().GetGpuInfo().gpus;

            Assert.Equal(2, gpus.Count);
            Assert.Equal("1002:73BF", gpus[0].Name);
            Assert.Equal("VideoController1", gpus[0].DeviceID);
            Assert.Equal("amdgpu", gpus[0].InstalledDisplayDrivers);
            // 4294967296 bytes / 1048576 = 4096 MB.
            Assert.Equal("4096 MB", gpus[0].AdapterRAM);
            Assert.Equal("VideoController2", gpus[1].DeviceID);
            // card1 has no mem_info_vram_total, so AdapterRAM is never set, and the model is
            // expected to show it as an empty string.
            Assert.Equal(string.Empty, gpus[1].AdapterRAM);
        }

        [Fact]
        public void RamListsEachModule()
        {
            Host(Nodes);

            List<OneRam> rams = new RamBenchTest().GetRamInfo().Rams;

            Assert.Equal(2, rams.Count);
            Assert.Equal("Capacity", rams[0].RamData[0].Description);
            // Properties are sorted ordinally, so Capacity comes first and DeviceLocator second in
            // each module's data.
            Assert.Equal("4294967296", rams[0].RamData[0].Value);
            Assert.Equal("DeviceLocator", rams[1].RamData[1].Description);
            Assert.Equal("node1", rams[1].RamData[1].Value);
        }

        [Fact]
        public void SystemGivesAvailableTotalUsedAndCpu()
        {
            // MemAvailable of 2097152 kB gives 2048 MB through the Memory counter replacement. The
            // expected used value is total minus available: 6144 − 2048 = 4096.
            List<string> tree = new List<string> { "proc/meminfo", "MemTotal:        6291456 kB\nMemAvailable:    2097152 kB\n" };
            tree.AddRange(Nodes);
            Host(tree.ToArray());

            List<string> values = new RamHelper().SystemValues();

            Assert.Equal("2048", values[0]);
            Assert.Equal("6144", values[1]);
            Assert.Equal("4096", values[2]);
            Assert.InRange(int.Parse(values[3]), 0, 100);
        }

        [Fact]
        public void RamTestFillsAndChecksEveryEntry()
        {
            // Clearing HOST_ROOT makes the readers use the real root, so the fill test works
            // against this machine's actual memory.
            Environment.SetEnvironmentVariable("HOST_ROOT", null);
            int available = int.Parse(new RamHelper().SystemValues()[0]);

            // This passes the currently available MB less 300 as the leeway.
            Program.RamTest(available - 300);

            Assert.Equal(1, RamBench.Globals.ramTestResult);
            Assert.True(RamBench.Globals.totalAll > 0);
            Assert.Equal(RamBench.Globals.totalAll, RamBench.Globals.goodReturns);
            Assert.Equal(0, RamBench.Globals.errorReturns);
        }

        [Fact]
        public void CpuBenchScoresTheRun()
        {
            // counter is static and keeps growing across runs, so the test records it first and
            // expects exactly 598 more after one MainTest.
            int counter = CpuBench.Models.Globals.counter;

            BenchResultModel result = new Cpu_Bench_Test().MainTest();

            Assert.Equal(CpuBench.Models.Globals.score, result.FinalScore);
            Assert.InRange(result.FinalScore, 1, 50000);
            Assert.True(result.Seconds >= 0);
            Assert.Equal(counter + 598, CpuBench.Models.Globals.counter);
        }
    }
}
