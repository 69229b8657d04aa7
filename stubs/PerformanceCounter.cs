// Stand-in for Windows' "Memory" performance counter, which Mono lacks (its NextValue gives 0):
// "Memory" / "Available MBytes" is MemAvailable of Linux's proc/meminfo, read under the folder
// that HOST_ROOT names, else under /. Every other counter goes on to Mono's own.
extern alias mono;
using System.ComponentModel;
using System.Management;

namespace System.Diagnostics
{
    public class PerformanceCounter : Component
    {
        // Kept per object, so that a rate counter keeps its first sample.
        private mono::System.Diagnostics.PerformanceCounter counter;

        public PerformanceCounter()
        {
        }

        public PerformanceCounter(string categoryName, string counterName)
        {
            CategoryName = categoryName;
            CounterName = counterName;
        }

        public string CategoryName { get; set; }
        public string CounterName { get; set; }
        public string InstanceName { get; set; }

        public float NextValue()
        {
            if (CategoryName == "Memory" && CounterName == "Available MBytes")
            {
                return LinuxFiles.Kilobytes("proc/meminfo", "MemAvailable") / 1024;
            }
            if (counter == null)
            {
                counter = new mono::System.Diagnostics.PerformanceCounter(CategoryName, CounterName, InstanceName ?? string.Empty);
            }
            return counter.NextValue();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && counter != null)
            {
                counter.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
