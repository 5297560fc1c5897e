// Part of the stand-in for the vendor's un_s.exe, used when running GSI under Mono on Linux: one
// installed product, with the place it was found (dpkg or registry).
namespace SyviTec.Stubs.Vendor
{
    public class InstalledSoftware
    {
        public InstalledSoftware(string name, string version, string source)
        {
            Name = name;
            Version = version;
            Source = source;
        }

        public string Name { get; }

        public string Version { get; }

        public string Source { get; }
    }
}
