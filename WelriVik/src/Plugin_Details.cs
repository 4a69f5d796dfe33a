/*
 * Holds one installed plugin's details and builds them from a CSV line. FromCsv walks the line
 * character by character, using a quoted flag so commas inside quotes stay in the field. It then
 * maps the fields by position onto the properties, and absent trailing fields become empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelriVik.Globalisation;

namespace WelriVik
{
    public class Plugin_Details
    {
        public string Plugin { get; set; }
        public string Version { get; set; }
        public string LicenceUrl { get; set; }
        public string CopyrightUrl { get; set; }
        public string Author { get; set; }
        public string LicenceType { get; set; }
        /// <summary>
        /// Joins name and version with one space; Plugin "Foo" and Version "1.2" give "Foo 1.2",
        /// and two empty values give " ".
        /// </summary>
        public string PluginVersion
        {
            get { return Plugin + " " + Version; }
        }
        public string AuthorText
        {
            get { return Resource.InstalledPlugins_Author_Copyright; }
        }
        public string PluginGroup { get; set; }

        /// <summary>
        /// Starts every string as empty rather than null, so PluginVersion and data bindings never
        /// see null.
        /// </summary>
        public Plugin_Details()
        { 
            Plugin = "";
            Version = "";
            LicenceUrl = "";
            CopyrightUrl = "";
            Author = "";
            LicenceType = "";
            PluginGroup = "";
        }

        /// <summary>
        /// One row of InstalledPackages.csv: Plugin, Version, LicenceUrl, CopyrightUrl, Author,
        /// LicenceType, PluginGroup. A field in double quotes may hold commas ("" is a quote);
        /// missing trailing fields stay empty.
        /// </summary>
        public static Plugin_Details FromCsv(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote adds one literal quote, and i++ skips its
                    // second half so it does not close the field.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    // A quote opens quoting anywhere in a field, not only at its start, and the
                    // quote itself is dropped.
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            // Adds the last field, which has no comma after it; an empty line therefore yields one
            // empty field.
            fields.Add(field.ToString());

            // Trims after unquoting, so spaces inside quotes are also removed; for `Foo,"1,2"` the
            // fields are Foo and 1,2, and fields 2 to 6 are "".
            string Field(int index) => index < fields.Count ? fields[index].Trim() : "";
            return new Plugin_Details
            {
                Plugin = Field(0),
                Version = Field(1),
                LicenceUrl = Field(2),
                CopyrightUrl = Field(3),
                Author = Field(4),
                LicenceType = Field(5),
                PluginGroup = Field(6)
            };
        }
    }
}
