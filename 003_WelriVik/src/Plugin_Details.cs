using System;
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
        public string PluginVersion
        {
            // Joins name and version with one space, e.g. "Foo" and "1.2" give "Foo 1.2"; with
            // both left at their defaults the result is a single space.
            get { return Plugin + " " + Version; }
        }
        public string AuthorText
        {
            get { return Resource.InstalledPlugins_Author_Copyright; }
        }
        public string PluginGroup { get; set; }

        /// <summary>
        /// Every text field starts as an empty string, so an unset field binds as empty text rather
        /// than null.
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
    }
}
