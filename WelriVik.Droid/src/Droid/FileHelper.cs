/*
 * Stores and reads app files on Android external storage under an app directory, with a firmware
 * download subfolder as a second location. Reads and deletes look in the main directory first and
 * then fall back to the firmware subfolder. Writes go to the main directory unless the folder
 * overload is used. Every path goes through GetDocsPath, which builds the location by string
 * concatenation and creates the directory when it is absent, so resolving a path can create
 * folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace WelriVik.Droid
{
    class fileHelper : IFileHelper
    {
        public bool Exists(string filename)
        {
            return File.Exists(GetFilePath(filename));
        }
        //gets the alt location
        public bool ExistsFW(string filename)
        {
            return File.Exists(GetFilePath(filename, App.FileTypes.firmwareDownloadLocation));
        }

        public void WriteText(String filename, String text)
        {
            File.WriteAllText(GetFilePath(filename), text);
        }
        public string ReadText(String filename)
        {
            var sfilepath = GetFilePath(filename);
            String AllText = String.Empty;
            // When a file exists in both places, the main directory wins; when neither holds it,
            // the result stays String.Empty.
            if (this.Exists(filename))
            {
                AllText =  File.ReadAllText(GetFilePath(filename));
            }
            else if (this.ExistsFW(filename))
            {//gets the text from an alternative location
                AllText = File.ReadAllText(GetFilePath(filename, App.FileTypes.firmwareDownloadLocation));
            }

            return AllText;

        }
        public IEnumerable<String> GetFiles()
        {
            List<String> FileCollection = new List<string>();
            try
            {
                // Firmware files are listed first, and any error here is swallowed so that the
                // main listing still runs.
                FileCollection.AddRange(Directory.GetFiles(GetDocsPath()+App.FileTypes.firmwareDownloadLocation));
            }
            catch
            {

            }
            // Unlike the call above, failures here propagate; the entries are full paths returned
            // by Directory.GetFiles.
            FileCollection.AddRange(Directory.GetFiles(GetDocsPath()));

            return FileCollection;

        }
        public void Delete(String filename)
        {
            // Removes at most one copy: the main-directory file if it is present, otherwise the
            // firmware one.
            if (this.Exists(filename))
            {
                File.Delete(GetFilePath(filename));
            }else if (this.ExistsFW(filename)){
                File.Delete(GetFilePath(filename,App.FileTypes.firmwareDownloadLocation));
            }
        }



        String GetFilePath(string filename)
        {
            return Path.Combine(GetDocsPath(), filename);
        }

        String GetFilePath(string filename,string folderName)
        {
            return Path.Combine(GetDocsPath(folderName), filename);
        }

        String GetDocsPath()
        {
            // No separator is inserted, so App_Directory must supply any slash it needs; the
            // directory is created on first use and then reused.
            if (!Directory.Exists(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Globalisation.APP_Resource.App_Directory))
            {
                Directory.CreateDirectory(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Globalisation.APP_Resource.App_Directory);
            }
            return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Globalisation.APP_Resource.App_Directory;
        }
        
        String GetDocsPath(string folder)
        {
            // The folder is appended directly after App_Directory, so one of the two strings must
            // supply the slash between them.
            if (!Directory.Exists(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Globalisation.APP_Resource.App_Directory + folder))
            {
                Directory.CreateDirectory(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Globalisation.APP_Resource.App_Directory + folder);
            }
            return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Globalisation.APP_Resource.App_Directory + folder;
        }


        public string folderPath(bool GetFilesFromMainOptiToolsFolder)
        {
            // True selects the main directory and false selects the firmware subfolder; either one
            // is created if it is missing.
            if (GetFilesFromMainOptiToolsFolder)
            {
                return GetDocsPath();
            }
            else
            {
                return GetDocsPath(App.FileTypes.firmwareDownloadLocation);
            }
        }

        public void writeBytes(string filename,Byte[] bytes)
        {

            // Write failures propagate to the caller.
            File.WriteAllBytes(GetFilePath(filename), bytes);

        }
        public void writeBytes(string filename, Byte[] bytes,string folder)
        {
            // Writes into the named subfolder of the app directory, creating that subfolder first
            // if needed, and overwrites any existing file.
            File.WriteAllBytes(GetFilePath(filename,folder), bytes);
        }

        public Byte[] readBytes(string filename)
        {
            // Stays null when neither location has the file, unlike ReadText, which returns an
            // empty string.
            Byte[] AllBytes = null;
            if (this.Exists(filename))
            {
                AllBytes = File.ReadAllBytes(GetFilePath(filename));
            }
            else if (this.ExistsFW(filename))
            {//gets the bytes from an alternative location
                AllBytes = File.ReadAllBytes(GetFilePath(filename, App.FileTypes.firmwareDownloadLocation));
            }

            return AllBytes;
        }



        public IEnumerable<String> GetDDFSFiles()
        {
            List<String> FileCollection = new List<string>();
            try
            {
                // The ddfs folder is not created here; if it is missing, the exception is
                // swallowed and an empty list is returned.
                FileCollection.AddRange(Directory.GetFiles(GetDocsPath()+"/ddfs/"));
            }
            catch
            {

            }

            return FileCollection;
        }

    }



}
