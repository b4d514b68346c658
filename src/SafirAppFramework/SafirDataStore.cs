/*
 * Keeps each module's records in memory as lists of string dictionaries keyed by module key,
 * loaded once from a JSON file and rewritten in full after each successful Save or Delete. Records
 * are found by object reference, so callers must pass back the very dictionaries that GetRecords
 * returned. NewRecord and Save take a module definition, to fill autonumber fields and to check
 * required and money fields.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SafirAppFramework
{
    public class SafirDataStore
    {
        /// <summary>
        /// Shared with the window so money and dates are parsed and formatted alike: "." groups
        /// thousands and "," separates decimals.
        /// </summary>
        internal static readonly CultureInfo Turkish = new CultureInfo("tr-TR");

        private readonly string filePath;
        private readonly Dictionary<string, List<Dictionary<string, string>>> records;

        public SafirDataStore(string filePath)
        {
            this.filePath = filePath;
            // With no file the store starts empty; the file and its folder are created only by
            // Write.
            records = File.Exists(filePath)
                ? JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(File.ReadAllText(filePath))
                : new Dictionary<string, List<Dictionary<string, string>>>();
        }

        public List<Dictionary<string, string>> GetRecords(string moduleKey)
        {
            // An unknown key gets an empty list stored at once, so later calls return that same
            // list object.
            if (!records.TryGetValue(moduleKey, out var moduleRecords))
            {
                records[moduleKey] = moduleRecords = new List<Dictionary<string, string>>();
            }

            return moduleRecords;
        }

        public Dictionary<string, string> NewRecord(SafirModuleDefinition module)
        {
            var record = new Dictionary<string, string>();

            foreach (var field in module.Fields.Where(f => f.Type == "autonumber"))
            {
                // Missing or non-numeric codes count as 0, and DefaultIfEmpty makes an empty
                // module give 0: codes "1", "2" and "x" give max 2, so the new code is "3".
                var highest = GetRecords(module.Key).Select(r => int.TryParse(r.GetValueOrDefault(field.Key), out var number) ? number : 0).DefaultIfEmpty().Max();
                record[field.Key] = (highest + 1).ToString();
            }

            return record;
        }

        public string Save(SafirModuleDefinition module, Dictionary<string, string> record, Dictionary<string, string> editing)
        {
            // Checks run in field order; the first failure returns before anything is stored or
            // written.
            foreach (var field in module.Fields)
            {
                var value = record.GetValueOrDefault(field.Key) ?? "";

                if (field.Required && string.IsNullOrWhiteSpace(value))
                {
                    return $"\"{field.Label}\" alanı boş bırakılamaz.";
                }

                // An empty money value passes here, since required is checked above; "1.250,50"
                // parses as 1250.50, while "on beş" fails.
                if (field.Type == "money" && value != "" && !decimal.TryParse(value, NumberStyles.Number, Turkish, out _))
                {
                    return $"\"{field.Label}\" alanına geçerli bir tutar girin (örn. 1.250,50).";
                }
            }

            var moduleRecords = GetRecords(module.Key);
            // IndexOf compares by reference; a null editing, or a record no longer in the list,
            // gives -1, so the record is added.
            var index = moduleRecords.IndexOf(editing);

            if (index >= 0)
            {
                moduleRecords[index] = record;
            }
            else
            {
                moduleRecords.Add(record);
            }

            Write();
            return null;
        }

        public void Delete(string moduleKey, Dictionary<string, string> record)
        {
            GetRecords(moduleKey).Remove(record);
            Write();
        }

        private void Write()
        {
            // The folder may not exist yet on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonSerializer.Serialize(records));
        }
    }
}
