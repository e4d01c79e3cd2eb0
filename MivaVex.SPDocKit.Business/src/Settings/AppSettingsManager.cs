/*
 * Keeps the settings as a name-to-text dictionary that Refresh loads from Settings.xml and
 * SaveOptions writes back, with typed properties that parse the text and fall back to a default
 * when a setting is missing or unreadable. The dictionary starts empty, so until the first Refresh
 * every property gives its default. All access goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MivaVex.SPCommon.Enums;

namespace MivaVex.SPDocKit.Business.Settings
{
    /// <summary>
    /// The application's settings, kept in Settings.xml in the application data folder, one
    /// &lt;Setting Name="..."&gt;value&lt;/Setting&gt; a setting. What the file does not hold takes its
    /// default. Refresh reads the file again.
    /// </summary>
    public static class AppSettingsManager
    {
        private static readonly object _sync = new object();
        private static Dictionary<string, string> _values = new Dictionary<string, string>();

        public static string SettingsFile
        {
            get { return Path.Combine(AppProperties.ApplicationDataFolder, "Settings.xml"); }
        }

        public static void Refresh()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(SettingsFile))
            {
                // A Setting without a Name attribute casts to a null key, which the dictionary
                // rejects with an exception; a repeated name keeps its last value.
                foreach (XElement setting in XDocument.Load(SettingsFile).Root.Elements("Setting"))
                {
                    values[(string)setting.Attribute("Name")] = setting.Value;
                }
            }

            lock (_sync)
            {
                // Swapping in a whole new dictionary means readers never see half a load, but it
                // drops values set since the last save, such as SnapshotLastExecuted.
                _values = values;
            }
        }

        /// <summary>
        /// Writes the settings to the file; with refresh, reads them back.
        /// </summary>
        public static void SaveOptions(bool refresh)
        {
            XDocument document;
            lock (_sync)
            {
                // Only building the document needs the lock; the file is written outside it.
                document = new XDocument(new XElement("Settings",
                    _values.Select(x => new XElement("Setting", new XAttribute("Name", x.Key), x.Value))));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            document.Save(SettingsFile);

            if (refresh)
            {
                Refresh();
            }
        }

        public static string SnapshotsDirectory
        {
            get { return get("SnapshotsDirectory") ?? Path.Combine(AppProperties.ApplicationDataFolder, "Snapshots"); }
        }

        public static bool SnapshotServiceEnabled
        {
            // Only the exact text false turns it off; False, an empty value or a missing setting
            // leave it on.
            get { return get("SnapshotServiceEnabled") != "false"; }
        }

        /// <summary>
        /// The first scheduled snapshot; by default 1:00 at night.
        /// </summary>
        public static DateTime SnapshotStartTime
        {
            get { return getDate("SnapshotStartTime") ?? new DateTime(2000, 1, 1, 1, 0, 0); }
        }

        public static int SnapshotPeriod
        {
            // Text that is not a whole number, such as 1.5 or empty, gives 1; zero or negative
            // numbers pass through as they are.
            get { return int.TryParse(get("SnapshotPeriod"), out int period) ? period : 1; }
        }

        public static MaintenancePeriodEnum SnapshotPeriodType
        {
            get { return Enum.TryParse(get("SnapshotPeriodType"), out MaintenancePeriodEnum type) ? type : MaintenancePeriodEnum.Day; }
        }

        public static DateTime SnapshotLastExecuted
        {
            get { return getDate("SnapshotLastExecuted") ?? DateTime.MinValue; }
            // Written as round-trip text so that getDate reads it back with its kind; it reaches
            // the file only through SaveOptions.
            set { set("SnapshotLastExecuted", value.ToString("o", CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// What a scheduled snapshot loads: the farm settings (LoadFarmSettings, by default true)
        /// and the sites of LoadSiteUrls (separated by ';').
        /// </summary>
        public static SPCommon.LoadOptions.LoadOptions LoadingOptions
        {
            get
            {
                // LoadSiteUrls "a; b;;c" gives a, b and c: empty pieces are dropped before
                // trimming, so a piece of only spaces becomes an empty URL.
                return new SPCommon.LoadOptions.LoadOptions
                {
                    FarmSettings = get("LoadFarmSettings") != "false",
                    SiteUrls = (get("LoadSiteUrls") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList()
                };
            }
        }

        public static string ProxyAddress
        {
            get { return get("ProxyAddress"); }
        }

        public static string DatabaseServer
        {
            get { return get("DatabaseServer"); }
        }

        public static string DatabaseName
        {
            get { return get("DatabaseName"); }
        }

        private static string get(string name)
        {
            lock (_sync)
            {
                return _values.TryGetValue(name, out string value) ? value : null;
            }
        }

        private static DateTime? getDate(string name)
        {
            // RoundtripKind keeps the kind the text records, so a value saved from a UTC time
            // reads back as UTC; a null or unparseable value gives null.
            return DateTime.TryParse(get(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value) ? value : (DateTime?)null;
        }

        private static void set(string name, string value)
        {
            lock (_sync)
            {
                _values[name] = value;
            }
        }
    }
}
