// Stand-in for WMI (System.Management): answers the Win32_* classes the parts query from this
// machine's /etc/os-release, /proc and /sys. A class this host has nothing for has no instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        readonly Dictionary<string, object> values;
        internal PropertyDataCollection(Dictionary<string, object> values) { this.values = values; }
        public PropertyData this[string name]
        {
            get
            {
                if (!values.TryGetValue(name, out object v)) throw new ManagementException("Not found");
                return new PropertyData(name, v);
            }
        }
        public IEnumerator GetEnumerator() { return values.Select(kv => new PropertyData(kv.Key, kv.Value)).GetEnumerator(); }
    }

    public class ManagementBaseObject
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public object this[string name] { get { return Properties[name].Value; } }
        public PropertyDataCollection Properties { get { return new PropertyDataCollection(values); } }
    }

    public class ManagementObject : ManagementBaseObject { }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementBaseObject> items;
        internal ManagementObjectCollection(List<ManagementBaseObject> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ManagementClass : ManagementObject
    {
        readonly string className;
        public ManagementClass(string path) { className = path.Substring(path.LastIndexOf(':') + 1); }
        public ManagementObjectCollection GetInstances() { return new ManagementObjectCollection(Host.Instances(className)); }
    }

    public class ManagementObjectSearcher
    {
        readonly string className;
        public ManagementObjectSearcher(string query)
        {
            Match m = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            if (!m.Success) throw new ManagementException("Invalid query");
            className = m.Groups[1].Value;
        }
        public ManagementObjectCollection Get() { return new ManagementObjectCollection(Host.Instances(className)); }
    }

    static class Host
    {
        static string Read(string path) { try { return File.ReadAllText(path).Trim(); } catch { return null; } }

        static ManagementBaseObject Obj(params object[] pairs)
        {
            var o = new ManagementObject();
            for (int i = 0; i < pairs.Length; i += 2) o.values[(string)pairs[i]] = pairs[i + 1];
            return o;
        }

        static string Field(string text, string name)
        {
            Match m = Regex.Match(text ?? "", "^" + Regex.Escape(name) + @"\s*[:=]\s*""?(.*?)""?\s*$", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value : null;
        }

        internal static List<ManagementBaseObject> Instances(string className)
        {
            var list = new List<ManagementBaseObject>();
            switch (className.ToLowerInvariant())
            {
                case "win32_operatingsystem":
                    list.Add(Obj("Caption", Field(Read("/etc/os-release"), "PRETTY_NAME") ?? Environment.OSVersion.ToString(),
                        "Version", Environment.OSVersion.Version.ToString()));
                    break;
                case "win32_computersystem":
                    long kb = long.Parse(Regex.Match(Read("/proc/meminfo") ?? "MemTotal: 0", @"MemTotal:\s*(\d+)").Groups[1].Value);
                    list.Add(Obj("TotalPhysicalMemory", (ulong)kb * 1024, "Name", Environment.MachineName));
                    break;
                case "win32_processor":
                    string cpu = (Read("/proc/cpuinfo") ?? "").Split(new[] { "\n\n" }, StringSplitOptions.None)[0];
                    list.Add(Obj("ProcessorId", ProcessorId(cpu), "Name", Field(cpu, "model name") ?? Field(cpu, "Hardware") ?? ""));
                    break;
                case "win32_networkadapterconfiguration":
                    foreach (string dir in Directory.Exists("/sys/class/net") ? Directory.GetDirectories("/sys/class/net") : new string[0])
                    {
                        if (Path.GetFileName(dir) == "lo") continue;
                        list.Add(Obj("Description", Path.GetFileName(dir), "MacAddress", (Read(dir + "/address") ?? "").ToUpperInvariant(),
                            "IPEnabled", Read(dir + "/operstate") == "up"));
                    }
                    break;
                case "win32_diskdrive":
                    foreach (string dir in Directory.Exists("/sys/block") ? Directory.GetDirectories("/sys/block") : new string[0])
                    {
                        string name = Path.GetFileName(dir);
                        if (!Directory.Exists(dir + "/device")) continue;
                        list.Add(Obj("Model", Read(dir + "/device/model") ?? name, "SerialNumber", Read(dir + "/serial") ?? ""));
                    }
                    break;
                case "win32_baseboard":
                    string serial = Read("/sys/class/dmi/id/board_serial");
                    if (serial != null) list.Add(Obj("SerialNumber", serial, "Product", Read("/sys/class/dmi/id/board_name") ?? ""));
                    break;
            }
            return list;
        }

        // The x86 CPUID leaf 1 signature (EDX then EAX, as Windows shows it) rebuilt from /proc/cpuinfo;
        // on other processors the hex of implementer, variant, part and revision.
        static string ProcessorId(string cpu)
        {
            string family = Field(cpu, "cpu family");
            if (family == null)
                return string.Concat(new[] { "CPU implementer", "CPU variant", "CPU part", "CPU revision" }
                    .Select(f => (Field(cpu, f) ?? "0").Replace("0x", "").ToUpperInvariant()));
            int fam = int.Parse(family), model = int.Parse(Field(cpu, "model") ?? "0"), step = int.Parse(Field(cpu, "stepping") ?? "0");
            uint eax = (uint)(step | (model & 0xF) << 4 | Math.Min(fam, 15) << 8 | (model >> 4) << 16 | Math.Max(fam - 15, 0) << 20);
            string[] bits = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
                "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
            string[] flags = (Field(cpu, "flags") ?? "").Split(' ');
            uint edx = 0;
            for (int i = 0; i < bits.Length; i++) if (bits[i] != "" && flags.Contains(bits[i])) edx |= 1u << i;
            return edx.ToString("X8") + eax.ToString("X8");
        }
    }
}
