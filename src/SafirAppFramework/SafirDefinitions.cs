/*
 * Plain settable classes describe an app, its modules and each module's fields, and the window and
 * the data store only read them. Field Type is compared with "autonumber", "select", "date" and
 * "money", and any other value is treated as free text. A module Key names its record list in the
 * JSON file, and a field Key names the entry in each record dictionary.
 */
using System.Collections.Generic;

namespace SafirAppFramework
{
    public class SafirAppDefinition
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string Brand { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string AccentColor { get; set; }
        public string DataFileName { get; set; }
        public List<SafirModuleDefinition> Modules { get; set; }
    }

    public class SafirModuleDefinition
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string SingularName { get; set; }
        public string MetricLabel { get; set; }
        public string WorkflowHint { get; set; }
        public List<SafirFieldDefinition> Fields { get; set; }
    }

    public class SafirFieldDefinition
    {
        public string Key { get; set; }
        public string Label { get; set; }
        public string Type { get; set; }
        public bool Required { get; set; }
        /// <summary>
        /// Read only for select fields, where it becomes the drop-down's items.
        /// </summary>
        public List<string> Options { get; set; }
        public double Width { get; set; }
    }
}
