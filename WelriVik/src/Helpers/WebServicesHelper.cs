/*
 * Brings the phone's copies of drive firmware, Optistick firmware and definition files in line
 * with a download web service, and can report pending definition updates without downloading. Each
 * download method runs the same path: ensure the local folder exists, delete local files whose
 * signature fails against Key, fetch the server's file list, and download each listed name not
 * already held. For drive firmware and definitions it also removes the older local versions that a
 * download replaces. Progress reaches the caller through the three events. Company, FileURL and
 * Key are instance state that each call writes and CheckSignKey and the service proxy read, so one
 * instance should run one call at a time.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.Downloads;
using WelriVik.Screens;
using WebReference = WelriVik.Droid.WebReference;
using System.Security.Cryptography;

namespace WelriVik.Helpers
{
    public class WebServicesHelper
    {
        /// <summary>
        /// Supplies the base folder from which each method builds its save path.
        /// </summary>
        private fileHelper MyFileHelper = new fileHelper();

        /// <summary>
        /// Company, FileURL and Key hold the latest call's arguments. CheckSignKey verifies against
        /// Key and the service proxy takes its Url from FileURL, so both must be assigned before
        /// those steps run.
        /// </summary>
        public string Company { get; private set; }
        public string FileURL { get; private set; }
        public string Key { get; private set; }

        // Events
        public event EventHandler UpdateStatus;
        /// <summary>
        /// UpdateProgress carries the 1-based count of files started so far and is raised before
        /// each fetch. NumberOfFilesToDownload carries downloadList.Count once, before the download
        /// loop.
        /// </summary>
        public event EventHandler UpdateProgress;
        public event EventHandler NumberOfFilesToDownload;


        /// <summary>
        /// Synchronises the drive firmware folder with the server. The body contains no await, so
        /// the whole run, including network calls and file writes, completes on the calling thread
        /// before the returned task is complete.
        /// </summary>
        public async Task<UpdateStatusEnum> DownloadDriveFirmware(string Company, string URL, string Key, CancellationToken token)
        {
            // The path ends in "/" so that file names can be appended directly when files are
            // deleted or checked for their signature.
            String FileSavePath = MyFileHelper.folderPath(true) + "/" + Globalisation.APP_Resource.DriveFirmwareFolderName_Phone + "/";

            // Check Folder exists if it doesn't try to create the folder.
            bool mySuccess = CheckFolderExists(FileSavePath);
            UpdateStatusEnum myResult = UpdateStatusEnum.None;
            // Holds the names that passed the signature check. It decides which server names are
            // skipped and which old files may be deleted after a download.
            List<string> localFileList = new List<string>();

            // Clear any existing files that won't pass signature check
            if (mySuccess == true)
            {
                this.Company = Company;
                this.FileURL = URL;
                this.Key = Key;

                DirectoryInfo di = new DirectoryInfo(FileSavePath);
                FileInfo[] fi = di.GetFiles();

                foreach (FileInfo Fleinfo in fi)
                {
                    // A local file is kept only when CheckSignKey returns an empty string. A file
                    // that cannot be read, does not deserialise or has a bad signature is deleted,
                    // so it drops out of localFileList and its server copy is downloaded again.
                    if (CheckSignKey(FileSavePath, Fleinfo.Name) != "")
                    {
                        try
                        {
                            System.IO.File.Delete(FileSavePath + Fleinfo.Name);
                        }
                        catch
                        {
                            mySuccess = false;
                            myResult = UpdateStatusEnum.ErrorUnknown;
                        }
                    }
                    else
                    {
                        localFileList.Add(Fleinfo.Name);
                    }
                }
            }

            // Get File Details
            mySuccess = token.IsCancellationRequested == false;
            var serverFileNames = new List<string>();

            // This is a process-wide setting: it stops HttpWebRequest from sending an Expect:
            // 100-continue header and waiting for the server's interim reply before sending the
            // request body.
            System.Net.ServicePointManager.Expect100Continue = false;

            // The proxy takes its Url from the FileURL property assigned above, not from the URL
            // argument directly.
            var optiService = new WebReference.DownloadService { Url = FileURL };

            if (mySuccess == true)
            {
                // CheckingServer is raised only when the token was not already cancelled.
                UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.CheckingServer));

                try
                {
                    // A null list and any exception from the call both count as failure and leave
                    // serverFileNames empty.
                    string[] files = optiService.GetFirmwareFileList(Company);
                    mySuccess = files != null;
                    if (mySuccess)
                        foreach (string serverfile in files)
                        {
                            serverFileNames.Add(serverfile);
                        }
                }
                catch
                {
                    mySuccess = false;
                }
            }

            // need to use try to catch webservice exception

            mySuccess = token.IsCancellationRequested == false && serverFileNames != null && serverFileNames.Count > 0;
            // Builds downloadList from the server names that have no exact, case-sensitive match
            // in localFileList. For example, server [A, B] with local [B, C] gives [A].
            List<string> downloadList = new List<string>();

            if (mySuccess == true)
            {
                foreach (string serverFileName in serverFileNames)
                {
                    bool exists = false;
                    foreach (var localfile in localFileList)
                    {
                        if (serverFileName == localfile)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (exists == false)
                        downloadList.Add(serverFileName);
                }
            }

            List<string> nsPhoneFiles = new List<string>();

            //Set UI State  
            UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.DownloadingFiles));
            // DownloadingFiles and the count are raised even when the earlier steps produced
            // nothing, in which case the count is zero.
            NumberOfFilesToDownload?.Invoke(this, new NumberOfFilesToDownloadEventArgs(downloadList.Count));

            // Cancellation before this point ends in ErrorUnknown. Cancelling during the loop
            // below stops after the current file and still returns Finished if every write
            // succeeded.
            mySuccess = token.IsCancellationRequested == false;

            // Download files back to mobile.
            try
            {
                //  if there are files then need to count files that need to be downloaded.

                if (mySuccess == true)
                {
                    if (downloadList.Count > 0)
                    {
                        UInt16 cnt = 0;

                        foreach (string DownloadFile in downloadList)
                        {
                            // Names that would resolve outside FileSavePath, such as ones
                            // containing "..", are skipped and do not count towards progress.
                            if (!IsInsideFolder(FileSavePath, DownloadFile))
                                continue;

                            cnt++;
                            UpdateProgress?.Invoke(this, new UpdateProgressEventArgs(cnt));

                            SignedDataTransfer d = new SignedDataTransfer();

                            // The fetch sits outside the inner try. A service exception therefore
                            // leaves the loop through the outer catch and fails the whole run,
                            // while files already written stay on disk.
                            WebReference.SignedDataTransfer data = optiService.GetFirmwareFile(Company, DownloadFile);
                            // Only the signed payload and its signature are copied into the local
                            // SignedDataTransfer. That object is what gets written and what
                            // CheckSignKey later verifies.
                            d.ShallowCopySignedData = data.ShallowCopySignedData;
                            d.ShallowCopySignature = data.ShallowCopySignature;

                            try
                            {
                                // and old files still need to deleted to limit space usage. 

                                var filepath = FileSavePath + "/" + DownloadFile;
                                // A failed write marks the run as failed, but the loop goes on to
                                // the next file.
                                d.Serialize(filepath);
                            }
                            catch
                            {
                                mySuccess = false;
                            }

                            // Remove Old File - I am assuming that the most recent should replace all older files.
                            // Not after a failed write, so the phone keeps its older copy.
                            if (mySuccess && localFileList != null)
                            {
                                // Each verified old name is compared with the new name by one of
                                // three rules, chosen by the old name's prefix. On a match the
                                // file is deleted from disk. The name stays in localFileList, and
                                // File.Delete on a file that is already gone does not throw.
                                foreach (var OldFile in localFileList)
                                {
                                    // Rule for names starting with "IO": the two names must agree
                                    // except for their last 18 characters, so two 30-character
                                    // names compare their first 12. An exception from any of these
                                    // substrings, for example on a name shorter than the slice, is
                                    // caught by the outer catch and ends the run as ErrorUnknown.
                                    if (OldFile.Substring(0, 2) == "IO")
                                    {
                                        if ((OldFile.Length > 19) && (OldFile.Substring(0, OldFile.Length - 18) == DownloadFile.Substring(0, DownloadFile.Length - 18)))
                                        {
                                            System.IO.File.Delete(FileSavePath + OldFile);
                                            if (localFileList == null)
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Names starting with "Power" use the same rule as "IO"
                                        // names.
                                        if (OldFile.Substring(0, 5) == "Power")
                                        {
                                            if ((OldFile.Length > 19) && (OldFile.Substring(0, OldFile.Length - 18) == DownloadFile.Substring(0, DownloadFile.Length - 18)))
                                            {
                                                System.IO.File.Delete(FileSavePath + OldFile);
                                                if (localFileList == null)
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // Rule for any other name: the first 19 characters
                                            // must match, and so must the three characters
                                            // starting 15 from the end. In a 40-character name
                                            // those are the zero-based positions 25 to 27.
                                            if (OldFile.Length > 19 && OldFile.Substring(0, 19) == DownloadFile.Substring(0, 19) && OldFile.Substring(OldFile.Length - (15), 3) == DownloadFile.Substring(DownloadFile.Length - (15), 3))
                                            {
                                                System.IO.File.Delete(FileSavePath + OldFile);
                                                if (localFileList == null)
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Allow user to cancel the download - because downloads are quick stopping at a file is plenty quick enough.
                            if (token.IsCancellationRequested == true)
                                break;
                        }
                        if (downloadList.Count > nsPhoneFiles.Count)
                        {
                        }
                    }
                    else
                    {
                        // An empty download list means nothing was missing, so the run counts as a
                        // success.
                        mySuccess = true;
                    }
                }
                else
                    mySuccess = false;
            }
            catch
            {
                mySuccess = false;
            }

            // Ending in ErrorUnknown is announced through UpdateStatus. Finished is only
            // returned and never announced.
            if (!mySuccess)
            {
                UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.ErrorUnknown));
                myResult = UpdateStatusEnum.ErrorUnknown;
            }
            else
            {
                myResult = UpdateStatusEnum.Finished;
            }

            return myResult;
        }

        /// <summary>
        /// Follows the same flow as DownloadDriveFirmware, with three differences. It does nothing
        /// and returns None when the server folder resource is empty. It fetches only names that
        /// contain the stick upgrade extension. It removes no older local files.
        /// </summary>
        public async Task<UpdateStatusEnum> DownloadOptistickFirmware(string Company, string URL, string Key, CancellationToken token)
        { 
            UpdateStatusEnum myResult = UpdateStatusEnum.None;

            // check there is firmware for Optistick if not then there is nothing to download.

            if (Globalisation.APP_Resource.OptistickFirmwareFolder_Server != "")
            {
                // No subfolder is appended here, unlike the other two download methods.
                String FileSavePath = MyFileHelper.folderPath(false);

                // Check Folder exists if it doesn't try to create the folder.
                bool mySuccess = CheckFolderExists(FileSavePath);
                List<string> localFileList = new List<string>();

                // Clear any existing files that won't pass signature check
                if (mySuccess == true)
                {
                    this.Company = Company;
                    this.FileURL = URL;
                    this.Key = Key;

                    DirectoryInfo di = new DirectoryInfo(FileSavePath);
                    FileInfo[] fi = di.GetFiles();

                    foreach (FileInfo Fleinfo in fi)
                    {
                        if (CheckSignKey(FileSavePath, Fleinfo.Name) != "")
                        {
                            try
                            {
                                System.IO.File.Delete(FileSavePath + Fleinfo.Name);
                            }
                            catch
                            {
                                mySuccess = false;
                                myResult = UpdateStatusEnum.ErrorUnknown;
                            }
                        }
                        else
                        {
                            localFileList.Add(Fleinfo.Name);
                        }
                    }
                }


                // Get File Details
                mySuccess = token.IsCancellationRequested == false;
                var serverFileNames = new List<string>();

                System.Net.ServicePointManager.Expect100Continue = false;

                var optiService = new WebReference.DownloadService { Url = FileURL };

                if (mySuccess == true)
                {
                    UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.CheckingServer));

                    try
                    {
                        // The list is requested for the server-side folder named by the Optistick
                        // resource string.
                        string[] files = optiService.GetOptionFirmwareFileList(Company, Globalisation.APP_Resource.OptistickFirmwareFolder_Server);
                        mySuccess = files != null;
                        if (mySuccess)
                            foreach (string serverfile in files)
                            {
                                serverFileNames.Add(serverfile);
                            }
                    }
                    catch (Exception)
                    {
                        mySuccess = false;
                    }
                }

                // need to use try to catch webservice exception

                mySuccess = token.IsCancellationRequested == false && serverFileNames != null && serverFileNames.Count > 0;
                List<string> downloadList = new List<string>();

                if (mySuccess == true)
                {
                    foreach (string serverFileName in serverFileNames)
                    {
                        bool exists = false;
                        foreach (var localfile in localFileList)
                        {
                            if (serverFileName == localfile)
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (exists == false)
                            downloadList.Add(serverFileName);
                    }
                }

                List<string> nsPhoneFiles = new List<string>();

                //Set UI State  
                UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.DownloadingFiles));
                NumberOfFilesToDownload?.Invoke(this, new NumberOfFilesToDownloadEventArgs(downloadList.Count));

                mySuccess = token.IsCancellationRequested == false;

                // Download files back to mobile.
                try
                {
                    //  if there are files then need to count files that need to be downloaded.

                    if (mySuccess == true)
                    {
                        if (downloadList.Count > 0)
                        {
                            UInt16 cnt = 0;

                            foreach (string DownloadFile in downloadList)
                            {
                                if (!IsInsideFolder(FileSavePath, DownloadFile))
                                    continue;

                                //only copy over the *.ofwu file - not the .sig

                                if (DownloadFile.IndexOf(Globalisation.Cmn_Resource.fileEx_stickFwareUpgrade, StringComparison.OrdinalIgnoreCase) >= 0)
                                { 
                                    cnt++;
                                    UpdateProgress?.Invoke(this, new UpdateProgressEventArgs(cnt));

                                    SignedDataTransfer d = new SignedDataTransfer();

                                    // The service takes the name as a path under the server
                                    // folder, in the form "/<folder>/<name>".
                                    var optionFilePath = "/" + Globalisation.APP_Resource.OptistickFirmwareFolder_Server + "/" + DownloadFile;
                                    WebReference.SignedDataTransfer data = optiService.GetOptionFirmwareFile(Company, optionFilePath);
                                    d.ShallowCopySignedData = data.ShallowCopySignedData;
                                    d.ShallowCopySignature = data.ShallowCopySignature;

                                    try
                                    {
                                        var filepath = FileSavePath + "/" + DownloadFile;
                                        d.Serialize(filepath);
                                    }
                                    catch
                                    {
                                        mySuccess = false;
                                    }

                                    // Allow user to cancel the download - because downloads are quick stopping at a file is plenty quick enough.
                                    if (token.IsCancellationRequested == true)
                                        break;
                                }
                            }
                            if (downloadList.Count > nsPhoneFiles.Count)
                            {
                            }
                        }
                        else
                        {
                            mySuccess = true;
                        }
                    }
                    else
                        mySuccess = false;
                }
                catch
                {
                    mySuccess = false;
                }

                if (!mySuccess)
                {
                    UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.ErrorUnknown));
                    myResult = UpdateStatusEnum.ErrorUnknown;
                }
                else
                {
                    myResult = UpdateStatusEnum.Finished;
                }
            }
            // None is returned only when no server folder is configured; every other path ends in
            // Finished or ErrorUnknown.
            return myResult;
        }

        /// <summary>
        /// Follows the same flow as DownloadDriveFirmware for definition files. Old copies are
        /// found with IsDDFNameMatch, and a two-digit comparison keeps any local file whose digits
        /// are higher than the download's.
        /// </summary>
        public async Task<UpdateStatusEnum> DownloadDDfs(string Company,string URL, string Key, CancellationToken token)
        {

            // The path ends in "/", so a file name can be appended directly, as the save on the
            // line that builds filepath does. The file helper reads the definitions from "/ddfs/";
            // the phone's storage ignores case, other file systems do not.
            String FileSavePath = MyFileHelper.folderPath(true) + "/" + Globalisation.APP_Resource.DDFSFolderName_Phone.ToLowerInvariant() + "/";
            

            // Check Folder exists if it doesn't try to create the folder.
            bool mySuccess = CheckFolderExists(FileSavePath);
            UpdateStatusEnum myResult = UpdateStatusEnum.None;
            List<string> localFileList = new List<string>();

            // Clear any existing files that won't pass signature check
            if (mySuccess == true)
            {
                this.Company = Company;
                this.FileURL = URL;
                this.Key = Key;

                DirectoryInfo di = new DirectoryInfo(FileSavePath);
                FileInfo[] fi = di.GetFiles();

                foreach (FileInfo Fleinfo in fi)
                {
                    if (CheckSignKey(FileSavePath, Fleinfo.Name) != "")
                    {
                        try
                        {
                            System.IO.File.Delete(FileSavePath + Fleinfo.Name);
                        }
                        catch
                        {
                            mySuccess = false;
                            myResult = UpdateStatusEnum.ErrorUnknown;
                        }
                    }
                    else
                    {
                        localFileList.Add(Fleinfo.Name);
                    }
                }
            }


            // Get File Details
            mySuccess = token.IsCancellationRequested == false;
            var serverFileNames = new List<string>();

            System.Net.ServicePointManager.Expect100Continue = false;

            var optiService = new WebReference.DownloadService { Url = FileURL };

            if (mySuccess == true)
            {
                UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.CheckingServer));

                try
                {
                    // The server returns detail records, and only their file names are used for
                    // comparison and download.
                    WebReference.DefinitionFileDetails[] files = optiService.GetDefinitionFileList(Company);
                    mySuccess = files != null;
                    if (mySuccess)
                        foreach (WebReference.DefinitionFileDetails serverfile in files)
                        {
                            serverFileNames.Add(serverfile.filename);
                        }
                }
                catch
                {
                    mySuccess = false;
                }
            }

            // need to use try to catch webservice exception

            mySuccess = token.IsCancellationRequested == false && serverFileNames != null && serverFileNames.Count > 0;
            List<string> downloadList = new List<string>();

            if (mySuccess == true)
            {
                foreach (string serverFileName in serverFileNames)
                {
                    bool exists = false;
                    foreach (var localfile in localFileList)
                    {
                        if (serverFileName == localfile)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (exists == false)
                        downloadList.Add(serverFileName);
                }
            }

            List<string> nsPhoneFiles = new List<string>();

            //Set UI State  
            UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.DownloadingFiles));
            NumberOfFilesToDownload?.Invoke(this, new NumberOfFilesToDownloadEventArgs(downloadList.Count));

            mySuccess = token.IsCancellationRequested == false;

            // Download files back to mobile.
            try
            {
                 //  if there are files then need to count files that need to be downloaded.
  
                if (mySuccess == true)
                {
                    if (downloadList.Count > 0)
                    {
                        UInt16 cnt = 0;

                        foreach (string DownloadFile in downloadList)
                        {
                            if (!IsInsideFolder(FileSavePath, DownloadFile))
                                continue;

                            cnt++;
                            UpdateProgress?.Invoke(this, new UpdateProgressEventArgs(cnt));

                            SignedDataTransfer d = new SignedDataTransfer();

                            WebReference.SignedDataTransfer data = optiService.GetDefinitionFile(Company, DownloadFile);
                            d.ShallowCopySignedData = data.ShallowCopySignedData;
                            d.ShallowCopySignature = data.ShallowCopySignature;

                            try
                            {
                                // and old files still need to deleted to limit space usage. 

                                var filepath = FileSavePath + DownloadFile;
                                d.Serialize(filepath);
                            }
                            catch
                            {
                                mySuccess = false;
                            }

                            // Remove Old File - I am assuming that the most recent should replace all older files.
                            
                            // Not after a failed write, so the phone keeps its older copy.
                            if (mySuccess && localFileList != null)
                            {
                                // Each verified local file that IsDDFNameMatch pairs with the new
                                // name is recorded in nsPhoneFiles and deleted, unless its digits
                                // are higher.
                                foreach (var OldFile in localFileList)
                                {
                                    if (IsDDFNameMatch(OldFile, DownloadFile))
                                    {
                                        try
                                        {
                                            // Reads the two characters starting 13 from the end of
                                            // each name as numbers. For example, "07" on the phone
                                            // against "05" downloaded keeps the old file, while
                                            // equal numbers delete it. If either parse fails, the
                                            // exception is swallowed and the old file is deleted.
                                            if (Convert.ToInt16(OldFile.Substring(OldFile.Length - 13, 2)) > Convert.ToInt16(DownloadFile.Substring(DownloadFile.Length - 13, 2)))
                                                continue;
                                        }
                                        catch { }

                                        nsPhoneFiles.Add(OldFile);
                                        System.IO.File.Delete(FileSavePath + OldFile);
                                        if (localFileList == null)
                                            break;
                                    }

                                    
                                    // Cancellation is also checked between old-file deletions, and
                                    // then again for the outer loop.
                                    if (token.IsCancellationRequested == true)
                                        break;
                                }
                            }
                            
                            // Allow user to cancel the download - because downloads are quick stopping at a file is plenty quick enough.
                            if (token.IsCancellationRequested == true)
                                break;
                        }
                        if (downloadList.Count > nsPhoneFiles.Count)
                        {
                        }
                    }
                    else
                    {
                        mySuccess = true;
                    }
                }
                else
                    mySuccess = false;
            }
            catch
            {
                mySuccess = false;
            }
            
            if (!mySuccess)
            {
                UpdateStatus?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.ErrorUnknown));
                myResult = UpdateStatusEnum.ErrorUnknown;
            }
            else
            {
                myResult = UpdateStatusEnum.Finished;
            }

            return myResult;
        }

        /// <summary>
        /// Compares the server's definition list with the verified definitions on the phone, as
        /// DownloadDDfs does, without downloading. Local files that fail the signature check are
        /// not current; they are deleted only when deleteInvalidFiles is set.
        /// </summary>
        public async Task<DdfsUpdateStatus> IsDdfsUpdatesAsync(string Company, string URL, string Key, CancellationToken token, bool deleteInvalidFiles)
        {
            // Uses the same path as DownloadDDfs, so the local names compared here are the ones
            // that method keeps.
            String FileSavePath = MyFileHelper.folderPath(true) + "/" + Globalisation.APP_Resource.DDFSFolderName_Phone.ToLowerInvariant() + "/";
            var status = new DdfsUpdateStatus { currentFiles = new List<string>(), neededFiles = new List<string>() };
            this.Company = Company;
            this.FileURL = URL;
            this.Key = Key;

            try
            {
                // If the folder cannot be created, no local file is current, and every server name
                // inside the folder is treated as needed.
                if (CheckFolderExists(FileSavePath))
                    foreach (FileInfo Fleinfo in new DirectoryInfo(FileSavePath).GetFiles())
                    {
                        if (CheckSignKey(FileSavePath, Fleinfo.Name) == "")
                            status.currentFiles.Add(Fleinfo.Name);
                        else if (deleteInvalidFiles)
                            System.IO.File.Delete(FileSavePath + Fleinfo.Name);
                    }

                System.Net.ServicePointManager.Expect100Continue = false;
                // The proxy is disposed after the call, unlike in the download methods.
                using (var optiService = new WebReference.DownloadService { Url = FileURL })
                {
                    WebReference.DefinitionFileDetails[] files = optiService.GetDefinitionFileList(Company);
                    // A cancelled token only marks the result as not OK, and neededFiles stays
                    // empty.
                    status.isOk = files != null && token.IsCancellationRequested == false;
                    if (status.isOk)
                        foreach (WebReference.DefinitionFileDetails serverfile in files)
                            if (IsInsideFolder(FileSavePath, serverfile.filename) && !status.currentFiles.Contains(serverfile.filename))
                                status.neededFiles.Add(serverfile.filename);
                }
            }
            catch
            {
                status.isOk = false;
            }

            status.isUpdateAvailable = status.isOk && status.neededFiles.Count > 0;
            return status;
        }

        /// <summary>
        /// Decides whether an old definition name and a new one are versions of the same
        /// definition. Both must be longer than 14 characters and share the four characters that
        /// start 9 from the end. Any exception, such as a 15-character new name that needs a
        /// negative slice, returns false.
        /// </summary>
        bool IsDDFNameMatch(string fileold, string file)
        {

            try {
                if ((fileold.Length <= 14) || (file.Length <= 14))
                    return false;
                if (fileold.Substring(fileold.Length - 9, 4) != file.Substring(file.Length - 9, 4))
                    return false;
                char[] UTF_File_CHAR = file.ToCharArray(0, 1);
                char[] UTF_FileOld_CHAR = fileold.ToCharArray(0, 1);

                // When the new name starts with a character between space and ")" and the old name
                // does not, the new name's first two characters are dropped as well as the last
                // 14. For example, an old name of 20 characters against a new one of 22 compares
                // old[0..6) with new[2..8). In every other case, all but the last 14 characters of
                // each name are compared.
                if ((UTF_File_CHAR[0] <= ')') && (UTF_File_CHAR[0] >= (' ')))
                {
                    if ((UTF_FileOld_CHAR[0] <= ')') && (UTF_FileOld_CHAR[0] >= (' ')))
                        return (fileold.Substring(0, fileold.Length - 14) == file.Substring(0, file.Length - 14));
                    else
                        return (fileold.Substring(0, fileold.Length - 14) == file.Substring(2, file.Length - 16));
                }
                else
                    return (fileold.Substring(0, fileold.Length - 14) == file.Substring(0, file.Length - 14));
            }
            catch
            {
                return false;
            }
        }

        // ***************************************************************
        // Returns an empty string if no problem, otherwise the file name
        // ***************************************************************
        private string CheckSignKey(string path, string file)
        {
            String myResult = "";
            try
            {
                // Every failure path (a null result, a signature that does not verify with the
                // current Key, or any exception) returns the name followed by CRLF. Callers
                // therefore only test for the empty string.
                SignedDataTransfer ddf = SignedDataTransfer.Deserialize(path + file);
                if (ddf == null)
                {
                    myResult += file + "\r\n";
                    return myResult;
                }

                // Verification uses the Key property, so callers assign Key before walking the
                // folder.
                ddf.SetKey(Key);
                if (!ddf.ValidSignature())
                {
                    myResult += file + "\r\n";
                    return myResult;
                }

            }
            catch (Exception)
            {
                myResult += file + "\r\n";
                return myResult;
            }

            return myResult;  //return empty string if no issue
        }

        /// <summary>
        /// Accepts a name only if it resolves to a full path strictly longer than the folder path
        /// with one separator appended, and starting with it (compared ordinally, so case matters).
        /// With folder "/a/fw/", the name "x.bin" gives "/a/fw/x.bin" and passes, "../x.bin" gives
        /// "/a/x.bin" and fails, and "." gives "/a/fw" and fails. Null, empty or unresolvable names
        /// return false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            try
            {
                // Trimming and then adding exactly one separator lets the prefix test work whether
                // or not folder ends in a slash. It also stops a sibling folder such as "/a/fw2"
                // from passing.
                string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(baseFull + fileName);
                return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the folder when it is missing. It returns false only when creation throws, so an
        /// existing folder returns true without any further check.
        /// </summary>
        private bool CheckFolderExists(String FileSavePath)
        {
            bool success = true;
            DirectoryInfo dir = new DirectoryInfo(FileSavePath);
            if (!dir.Exists)
            {
                try
                {
                    dir.Create();
                }
                catch (Exception)
                {
                    success = false;
                }

            }

            return success;
        }


    }
}
