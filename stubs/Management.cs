// Stand-in for Windows Management Instrumentation (System.Management), which Linux lacks. It
// answers the four WMI classes this program asks for (Win32_Processor, Win32_CacheMemory,
// Win32_PhysicalMemory, Win32_VideoController) from Linux's proc and sys files, read under the
// folder that the environment variable HOST_ROOT names, else under /. Its classes hold nothing
// to release, so their Dispose is Component's own.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher : Component
    {
        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// Answers the class named by the word after FROM in the query.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            // Only the class name after FROM is kept, and any selected columns or WHERE condition
            // are ignored, so each instance comes back with all its properties. Real WMI applies
            // both the selection and the condition.
            string[] words = query.Split(' ');
            for (int i = 0; i < words.Length - 1; i++)
            {
                if (words[i].ToLower() == "from")
                {
                    return new ManagementClass(words[i + 1]).GetInstances();
                }
            }
            // A query with no FROM word raises ArgumentException here, whereas real WMI raises
            // ManagementException for an invalid query.
            throw new ArgumentException("No class in query: " + query);
        }
    }

    public class ManagementClass : Component
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// One object per instance; a missing file throws, as a failing WMI call does.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            if (path == "Win32_Processor")
            {
                objects.Add(LinuxFiles.Processor());
            }
            else if (path == "Win32_CacheMemory")
            {
                foreach (KeyValuePair<int, uint> cache in LinuxFiles.Caches())
                {
                    ManagementObject mo = new ManagementObject();
                    // WMI's level codes: 3 primary, 4 secondary, 5 tertiary.
                    mo.Set("Level", (ushort)(cache.Key + 2));
                    mo.Set("MaxCacheSize", cache.Value);
                    objects.Add(mo);
                }
            }
            else if (path == "Win32_PhysicalMemory")
            {
                foreach (KeyValuePair<int, string> node in LinuxFiles.Numbered("sys/devices/system/node", "node"))
                {
                    ManagementObject mo = new ManagementObject();
                    mo.Set("Capacity", LinuxFiles.Kilobytes(node.Value + "/meminfo", "MemTotal") * 1024);
                    mo.Set("DeviceLocator", "node" + node.Key);
                    objects.Add(mo);
                }
            }
            else if (path == "Win32_VideoController")
            {
                // An empty or missing sys/class/drm is no graphics card; card0-HDMI-A-1 and the
                // like are connectors.
                SortedDictionary<int, string> cards = Directory.Exists(LinuxFiles.HostPath("sys/class/drm")) ? LinuxFiles.Numbered("sys/class/drm", "card") : new SortedDictionary<int, string>();
                foreach (KeyValuePair<int, string> pair in cards)
                {
                    string card = pair.Value;
                    ManagementObject mo = new ManagementObject();
                    mo.Set("DeviceID", "VideoController" + (pair.Key + 1));
                    Dictionary<string, string> uevent = LinuxFiles.Pairs(LinuxFiles.Lines(card + "/device/uevent"), '=');
                    mo.Set("Name", LinuxFiles.Find(uevent, "PCI_ID"));
                    mo.Set("InstalledDisplayDrivers", LinuxFiles.Find(uevent, "DRIVER"));
                    if (File.Exists(LinuxFiles.HostPath(card + "/device/mem_info_vram_total")))
                    {
                        mo.Set("AdapterRAM", ulong.Parse(LinuxFiles.Read(card + "/device/mem_info_vram_total")));
                    }
                    objects.Add(mo);
                }
            }
            else
            {
                // An unknown class raises ArgumentException here, where real WMI raises
                // ManagementException with an invalid-class code.
                throw new ArgumentException("Invalid class: " + path);
            }
            return new ManagementObjectCollection(objects);
        }
    }

    public class ManagementObjectCollection : Component, IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ManagementObject : Component
    {
        // Alphabetical order of name, as WMI gives the properties.
        private readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        public ManagementObject()
        {
            Properties = new PropertyDataCollection(values);
        }

        public PropertyDataCollection Properties { get; private set; }

        public object this[string propertyName]
        {
            get
            {
                object value;
                // A property that was never set gives null here, unlike System.Management, whose
                // indexer throws ManagementException (not found).
                values.TryGetValue(propertyName, out value);
                return value;
            }
        }

        /// <summary>
        /// A property whose Linux source is absent (null) is left out.
        /// </summary>
        internal void Set(string propertyName, object value)
        {
            if (value != null)
            {
                values[propertyName] = value;
            }
        }
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly SortedDictionary<string, object> values;

        internal PropertyDataCollection(SortedDictionary<string, object> values)
        {
            this.values = values;
        }

        public PropertyData this[string propertyName]
        {
            // An absent name throws KeyNotFoundException from the dictionary here, unlike WMI,
            // which throws ManagementException.
            get { return new PropertyData(propertyName, values[propertyName]); }
        }

        public IEnumerator<PropertyData> GetEnumerator()
        {
            foreach (KeyValuePair<string, object> pair in values)
            {
                yield return new PropertyData(pair.Key, pair.Value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// Reads Linux's proc and sys files under HOST_ROOT, else under /.
    /// </summary>
    internal static class LinuxFiles
    {
        private const string CacheFolder = "sys/devices/system/cpu/cpu0/cache";

        public static string HostPath(string path)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("HOST_ROOT") ?? "/", path);
        }

        public static string[] Lines(string path)
        {
            return File.ReadAllLines(HostPath(path));
        }

        public static string Read(string path)
        {
            return File.ReadAllText(HostPath(path)).Trim();
        }

        /// <summary>
        /// The number in kB after "key:" in a meminfo file, such as "Node 0 MemTotal:  8000 kB".
        /// </summary>
        public static ulong Kilobytes(string path, string key)
        {
            foreach (string line in Lines(path))
            {
                int at = line.IndexOf(key + ":");
                if (at >= 0)
                {
                    return ulong.Parse(line.Substring(at + key.Length + 1).Trim().Split(' ')[0]);
                }
            }
            throw new InvalidDataException("No " + key + " in " + path);
        }

        /// <summary>
        /// The "key separator value" lines; the first of a repeated key is kept.
        /// </summary>
        public static Dictionary<string, string> Pairs(string[] lines, char separator)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int at = line.IndexOf(separator);
                string key = at > 0 ? line.Substring(0, at).Trim() : null;
                if (key != null && !pairs.ContainsKey(key))
                {
                    pairs[key] = line.Substring(at + 1).Trim();
                }
            }
            return pairs;
        }

        public static string Find(Dictionary<string, string> pairs, string key)
        {
            string value;
            pairs.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// The entries of a folder named prefix and a number, by that number.
        /// </summary>
        public static SortedDictionary<int, string> Numbered(string folder, string prefix)
        {
            SortedDictionary<int, string> found = new SortedDictionary<int, string>();
            foreach (string entry in Directory.GetFileSystemEntries(HostPath(folder), prefix + "*"))
            {
                int number;
                string name = Path.GetFileName(entry);
                if (int.TryParse(name.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out number))
                {
                    found[number] = folder + "/" + name;
                }
            }
            return found;
        }

        /// <summary>
        /// Linux cache level and size in KB of each cache of cpu0; none when Linux lists none.
        /// </summary>
        public static List<KeyValuePair<int, uint>> Caches()
        {
            List<KeyValuePair<int, uint>> caches = new List<KeyValuePair<int, uint>>();
            if (Directory.Exists(HostPath(CacheFolder)))
            {
                foreach (string index in Numbered(CacheFolder, "index").Values)
                {
                    caches.Add(new KeyValuePair<int, uint>(int.Parse(Read(index + "/level")), uint.Parse(Read(index + "/size").TrimEnd('K'))));
                }
            }
            return caches;
        }

        /// <summary>
        /// The processor from the first block of proc/cpuinfo, where x86 and Arm write other keys.
        /// </summary>
        public static ManagementObject Processor()
        {
            // The first of each key is the first block's.
            string[] cpuinfo = Lines("proc/cpuinfo");
            Dictionary<string, string> first = Pairs(cpuinfo, ':');
            uint processors = 0;
            foreach (string line in cpuinfo)
            {
                if (line.Split(':')[0].Trim() == "processor")
                {
                    processors++;
                }
            }
            ManagementObject mo = new ManagementObject();
            mo.Set("Name", Find(first, "model name"));
            mo.Set("Manufacturer", Find(first, "vendor_id") ?? Find(first, "CPU implementer"));
            string[] keys = first.ContainsKey("cpu family") ? new string[] { "cpu family", "model", "stepping" } : new string[] { "CPU architecture", "CPU part", "CPU revision" };
            if (first.ContainsKey(keys[0]))
            {
                mo.Set("Caption", "Family " + first[keys[0]] + " Model " + Find(first, keys[1]) + " Stepping " + Find(first, keys[2]));
            }
            if (File.Exists(HostPath("sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq")))
            {
                mo.Set("MaxClockSpeed", uint.Parse(Read("sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq")) / 1000);
            }
            else if (first.ContainsKey("cpu MHz"))
            {
                mo.Set("MaxClockSpeed", (uint)double.Parse(first["cpu MHz"], CultureInfo.InvariantCulture));
            }
            mo.Set("NumberOfLogicalProcessors", processors);
            mo.Set("ThreadCount", processors);
            mo.Set("NumberOfCores", first.ContainsKey("cpu cores") ? (object)uint.Parse(first["cpu cores"]) : processors);
            mo.Set("AddressWidth", (ushort)(Environment.Is64BitOperatingSystem ? 64 : 32));
            foreach (KeyValuePair<int, uint> cache in Caches())
            {
                if (cache.Key == 2 || cache.Key == 3)
                {
                    mo.Set("L" + cache.Key + "CacheSize", cache.Value);
                }
            }
            return mo;
        }
    }
}
