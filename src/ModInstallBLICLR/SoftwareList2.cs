using System.Collections.Generic;

namespace ModInstallBLICLR
{
    /// <summary>
    /// One module of the configuration file: Name|Folder|Command, then DiscName|DiscIndex for a
    /// module on a disc or a USB flash drive.
    /// </summary>
    public class SoftwareModule
    {
        public SoftwareModule(string line)
        {
            string[] parts = line.Split('|');
            Name = parts[0].Trim();
            Folder = parts[1].Trim();
            Command = parts[2].Trim();
            DiscName = parts.Length > 3 ? parts[3].Trim() : "";
            DiscIndex = parts.Length > 4 ? int.Parse(parts[4]) : 0;
        }

        public string Name { get; private set; }
        public string Folder { get; private set; }
        public string Command { get; private set; }
        /// <summary>
        /// Empty for a module of the recovery partition.
        /// </summary>
        public string DiscName { get; private set; }
        public int DiscIndex { get; private set; }
    }

    /// <summary>
    /// The modules of the phase's section, in the order of their keys.
    /// </summary>
    public class SoftwareList2 : List<SoftwareModule>
    {
    }
}
