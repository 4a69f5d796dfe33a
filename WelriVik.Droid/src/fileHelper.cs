/*
 * Reads, writes, lists and deletes files in an app folder under the app-specific external files
 * directory, which holds a firmware download subfolder and a /ddfs subfolder. Names are resolved
 * by GetFilePath, which joins them to a folder from GetDocsPath (creating it if missing).
 * GetFilePath returns "" when the name or folder is empty or when the joined path does not contain
 * the base. Reads and deletes look in the root first, then in the firmware folder.
 * CopyFilesFromOldLocationToNew removes an older /ddfs folder from shared external storage and
 * copies the older app folder into the new root when that root has no files.
 */
using System;
using System.IO;
using Android.App;
using Android.OS;
using NLog;
using WelriVik;
using WelriVik.Droid;
using WelriVik.Helpers;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.fileHelper))]

namespace WelriVik.Droid
{
    class fileHelper : IFileHelper
    {
       

        /// <summary>
        /// A "" path from GetFilePath makes File.Exists return false.
        /// </summary>
        public bool Exists(string filename)
        {
            string filePath = GetFilePath(filename);
            return File.Exists(filePath);
        }
        public bool ExistsFW(string filename)
        {
            return Exists(filename, App.FileTypes.firmwareDownloadLocation);
        }
        public void WriteText(string filename, string text)
        {

            string filePath = GetFilePath(filename);
            // A "" path makes WriteAllText throw ArgumentException; an existing file is
            // overwritten.
            File.WriteAllText(filePath,text);
        }

        public string ReadText(string filename)
        {
            string filePath = GetFilePath(filename);
            string contents = string.Empty;
            // The root folder wins when both folders hold the name; when neither does, the result
            // is the empty string.
            if(Exists(filename))
            {
                 contents = File.ReadAllText(GetFilePath(filename));
            }
            else if (ExistsFW(filename))
            {
                 contents = File.ReadAllText(GetFilePath(filename, App.FileTypes.firmwareDownloadLocation));
            }
            

            return contents;
        }

        public System.Collections.Generic.IEnumerable<string> GetFiles()
        {
            System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
            try
            {
                // A failure listing the firmware folder is ignored so the root can still be
                // listed, while root errors propagate. Entries are full paths, firmware ones
                // first, and only top-level files are included.
                files.AddRange(Directory.GetFiles(GetDocsPath(App.FileTypes.firmwareDownloadLocation)));
            }
            catch { }
            files.AddRange(Directory.GetFiles(GetDocsPath()));

            return files;
        }

        /// <summary>
        /// Deletes only the first match, searching the root, then the firmware folder, then /ddfs;
        /// a missing file is not an error.
        /// </summary>
        public void Delete(string filename)
        {
            if (Exists(filename))
            {
                File.Delete(GetFilePath(filename)); ;
            }
            else if (ExistsFW(filename))
            {
                File.Delete(GetFilePath(filename, App.FileTypes.firmwareDownloadLocation));      ;
            }
            else if (Exists(filename, "/ddfs"))
            {
                File.Delete(GetDocsPath("/ddfs/") + filename); ;
            }
        }

        /// <summary>
        /// true gives the root folder and false gives the firmware download folder.
        /// </summary>
        public string folderPath(bool GetFilesFromMainOptiToolsFolder)
        {
            if (GetFilesFromMainOptiToolsFolder)
                return GetDocsPath();
            else
                return GetDocsPath(App.FileTypes.firmwareDownloadLocation);
        }
        public void writeBytes(string filename, byte[] bytes)
        {
            File.WriteAllBytes(GetFilePath(filename), bytes);

        }
        /// <summary>
        /// An empty folder makes GetFilePath return "", and WriteAllBytes then throws.
        /// </summary>
        public void writeBytes(string filename, byte[] bytes, string folder)
        {
            File.WriteAllBytes(GetFilePath(filename, folder), bytes);
        }
        /// <summary>
        /// Returns null when the name is in neither the root nor the firmware folder.
        /// </summary>
        public byte[] readBytes(string filename)
        {
            byte[] contents = null;
            if (Exists(filename))
            {
                contents = File.ReadAllBytes(GetFilePath(filename));
            }
            else if (ExistsFW(filename))
            {
                contents = File.ReadAllBytes(GetFilePath(filename, App.FileTypes.firmwareDownloadLocation));
            }
            
            return contents;
        }

        static readonly char[] InvalidFilenameChars = Path.GetInvalidFileNameChars();

        

        /// <summary>
        /// GetDDFSFiles returns full paths, and Path.Combine returns a rooted second argument
        /// unchanged, so Exists and Delete act on those paths directly.
        /// </summary>
        public void ClearDdfsFolder()
        {
            var Files = GetDDFSFiles();

            foreach(var file in Files)
            {
                if (Exists(file, "/ddfs"))
                {
                    Delete(file);
                }
            }
        }

        /// <summary>
        /// Writes to the /ddfs/ folder by plain concatenation and overwrites any existing file; any
        /// exception becomes false.
        /// </summary>
        public bool WriteDdfsFileToPhone(string fileName, byte[] Contents)
        {
            try
            {
                File.WriteAllBytes(GetDocsPath("/ddfs/") + fileName, Contents);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists only top-level files and returns an empty list on any error.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> GetDDFSFiles()
        {
            System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
            try
            {
                files.AddRange(Directory.GetFiles(GetDocsPath("/ddfs/")));
            }
            catch (Exception)
            {
            }

            return files;
        }

        bool Exists(string filename, string foldername)
        {
            string filePath = GetFilePath(filename, foldername);
            return File.Exists(filePath);
        }

        /// <summary>
        /// Because a rooted name passes through Path.Combine unchanged, it is returned only if it
        /// contains the base. For example, with base /a/App the name /a/App/ddfs/f is returned,
        /// while /tmp/f gives "".
        /// </summary>
        string GetFilePath(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return "";
            var basePath = GetDocsPath();
            if (string.IsNullOrEmpty(basePath)) return "";
            var filePath = System.IO.Path.Combine(basePath, filename);
            //The length path info and request path info should be the same size in order for the the path to end with filename, otherwise its a directory upwards...
            if (filePath.Contains(basePath) == false) return "";
            return filePath;
        }
        string GetFilePath(string filename, string folderName)
        {
            if (string.IsNullOrEmpty(filename)) return "";
            if (string.IsNullOrEmpty(folderName)) return "";
            var basePath = GetDocsPath(folderName);
            if (string.IsNullOrEmpty(basePath)) return "";
            var filePath = System.IO.Path.Combine(basePath, filename);
            //The length path info and request path info should be the same size in order for the the path to end with filename, otherwise its a directory upwards...
            if (filePath.Contains(basePath) == false) return "";
            return filePath;
        }
        string GetDocsPath()
        {
            // The folder is created on each call if it is missing, so callers can write straight
            // away.
            var directory =Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath + WelriVik.Globalisation.APP_Resource.App_Directory;
            //if docs folder doesn't exist, create it
            if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }
            return directory;

            
        }

        string GetDocsPath(string folder)
        {
            // folder is appended by plain concatenation, so callers pass it with a leading slash,
            // as in "/ddfs".
            var directory = Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath + WelriVik.Globalisation.APP_Resource.App_Directory + folder;
            //if docs folder doesn't exist, create it
            if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }

            return directory;
        }

        /// <summary>
        /// First deletes the files of the old shared-storage /ddfs folder and then the folder
        /// itself, ignoring any failure. After that it copies the old app folder into the new root.
        /// </summary>
        internal void CopyFilesFromOldLocationToNew()
        {

            try
            {
                //try get rid of the ddfs folder, it doesn't need to be here....
                var oldDownloadFolder = new DirectoryInfo(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + WelriVik.Globalisation.APP_Resource.App_Directory + "/ddfs/");

                //try to get rid of the files & then the folder itself...
                if (oldDownloadFolder.Exists)
                {

                    var files = oldDownloadFolder.GetFiles();


                    foreach(var file in files)
                    {
                        file.Delete();
                    }

                    // Finds ddfs through its parent's listing and deletes it recursively.
                    var dirs = oldDownloadFolder?.Parent?.GetDirectories() ?? new DirectoryInfo[0];

                    foreach (var folder in dirs)
                    {
                        if (folder.Name == "ddfs")
                        {
                            folder.Delete(true);
                        }
                    }

                    
                    
                }
            }
            catch
            {
            }

            var receiversFolder = Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath + WelriVik.Globalisation.APP_Resource.App_Directory;
            if (!Directory.Exists(receiversFolder)) { Directory.CreateDirectory(receiversFolder); }
                // The copy runs only when the new root has no top-level files, so a root that
                // already holds files is left alone. If the old folder does not exist,
                // Directory.GetDirectories throws and the exception leaves this method.
                if (new DirectoryInfo(receiversFolder).GetFiles().Length == 0)
                {
                    CopyFilesRecursively(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + WelriVik.Globalisation.APP_Resource.App_Directory, receiversFolder);
                }
        }


        /// <summary>
        /// Each target path comes from string Replace of sourcePath with targetPath; for example,
        /// with source /s/App and target /t/App, /s/App/sub/f.txt becomes /t/App/sub/f.txt.
        /// Directories are created first so every File.Copy has its parent, and existing targets
        /// are overwritten.
        /// </summary>
        static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            //Now Create all of the directories
            

            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            }
            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
            }
        }
    }

}
