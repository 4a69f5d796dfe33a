/*
 * Gives shared code access to the device file store by forwarding most calls to a platform
 * IFileHelper implementation, and adds user-facing save, rename and zip helpers on top. SaveFile
 * and RenameFile go through GetNewFileName, which prompts for a name, appends the right extension,
 * checks for clashes against GetFiles and lets the user rename or overwrite before bytes are
 * written through writeBytes. CompressFolder is separate and static, zipping a folder into the app
 * cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using WelriVik.Globalisation;
using WelriVik.Screens;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelriVik.Helpers
{
    internal class fileHelper : IFileHelper
    {
        #region attributes


        /// <summary>
        /// Resolved once per instance; every forwarding member below calls through it.
        /// </summary>
        private readonly IFileHelper _fileHelper = DependencyService.Get<IFileHelper>(); 
        #endregion

        #region interface Members
        public bool Exists(string filename)
        {
            return _fileHelper.Exists(filename);
        }

        public bool ExistsFW(string filename)
        {
            return _fileHelper.ExistsFW(filename);
        }

        public void WriteText(string filename, string text)
        {
            _fileHelper.WriteText(filename,
                text);
        }

        public string ReadText(string filename)
        {
            return _fileHelper.ReadText(filename);
        }

        public void ClearDdfsFolder()
        {
            _fileHelper.ClearDdfsFolder();
        }

        public bool WriteDdfsFileToPhone(string fileName,
            byte[] Contents)
        {
            return _fileHelper.WriteDdfsFileToPhone(fileName,
                Contents);
        }

        public IEnumerable<string> GetDDFSFiles()
        {
            return _fileHelper.GetDDFSFiles();
        }

        public IEnumerable<string> GetFiles()
        {
            // Strips directory parts so callers get bare names, which is what DoesFileExist
            // compares against; the list is a snapshot taken at call time.
            return _fileHelper.GetFiles().Select(Path.GetFileName).ToList();
        }

        public void Delete(string filename)
        {
            _fileHelper.Delete(filename);
        }

        public string folderPath(bool getFilesFromMainOptiToolsFolder)
        {
            return _fileHelper.folderPath(getFilesFromMainOptiToolsFolder);
        }

        public byte[] readBytes(string filename)
        {
            // Null or empty names return null without calling the platform implementation.
            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }
            return _fileHelper.readBytes(filename);
        }

        public void writeBytes(string filename,
            byte[] bytes,
            string folderName)
        {
            _fileHelper.writeBytes(filename,
                bytes,
                folderName);
        }

        public void writeBytes(string filename,
            byte[] bytes)
        {
            _fileHelper.writeBytes(filename,
                bytes);
        }

        #endregion

        /// <summary>
        /// Platform-specific set of characters not allowed in file names, used to reject typed
        /// names in GetNewFileName.
        /// </summary>
        private static readonly char[] InvalidFilenameChars = Path.GetInvalidFileNameChars();

        #region OF UTTILY

        public bool DoesFileExist(string filename)
        {
            // List.Contains compares strings exactly and case-sensitively, so a name differing
            // only in case counts as new.
            return GetFiles().Contains(filename);
        }

        public async Task<string> SaveFile(string filename,
            byte[] bytes,
            Page currentPage,
            FileTypeEnum fileType,
            bool onlyReNaming = false)
        {
            // With onlyReNaming true the given name is used as is and no prompt appears; otherwise
            // the user picks a name, and cancelling ends the save with an empty string.
            var newFilename = onlyReNaming ? filename : await GetNewFileName(filename,
                currentPage,
                fileType);
            if (string.IsNullOrEmpty(newFilename))
            {
                return "";
            }

            // Any exception while writing or showing the success alert shows a failure alert and
            // returns an empty string, so callers treat an empty result as nothing saved.
            try
            {
                writeBytes(newFilename,
                    bytes);

                await currentPage.DisplayAlert(Resource.Generic_Success_string.ToUpper(), Resource.Generic_SaveSucessful,
                    Resource.Generic_OkString);
                return newFilename;
            }
            catch
            {
                await currentPage.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_SaveFailed,
                    Resource.Generic_OkString);
                return "";
            }
        }

        /// <summary>
        /// Used by RenameFile, whose name is already chosen and checked, so it skips the prompt and
        /// the extension logic.
        /// </summary>
        private async Task<string> SaveFile(string newFileName,
            byte[] fileBytes,
            Page pageBeingUsed)
        {
            return await SaveFile(newFileName,
                fileBytes,
                pageBeingUsed,
                FileTypeEnum.UnKnown,
                true);
        }

        /// <summary>
        /// Asks the user for a file name, starting from the current name without its extension, and
        /// returns the full name to save under, or an empty string if the user cancels or enters
        /// nothing. The file type decides the extension to append; for AllFromDrive no extension is
        /// added and the name is checked against all three drive extensions.
        /// </summary>
        private async Task<string> GetNewFileName(string currentFileName,
            Page currentPage,
            FileTypeEnum fileType = FileTypeEnum.UnKnown)
        {
            // The three extensions a drive export may use; the firmware and extra feature
            // extensions are not included, so AllFromDrive never strips or checks them.
            var extensionList = new List<string>
            {
                Cmn_Resource.fileEx_Parameter,
                Cmn_Resource.fileEx_PLC,
                Cmn_Resource.fileEx_Scope
            };
            var extension = "";
            var oldFilename = "";
            var checkAllFileTypes = false;

            switch (fileType)
            {
                case FileTypeEnum.UnKnown:
                    // For an unknown type the extension is taken from the current name's ending,
                    // compared case-insensitively; a name with none of these endings leaves the
                    // extension empty, so the typed name is saved with nothing added.
                    if (!string.IsNullOrEmpty(currentFileName))
                    {
                        if (currentFileName.EndsWith(Cmn_Resource.fileEx_Parameter, StringComparison.CurrentCultureIgnoreCase))
                        {
                            extension = Cmn_Resource.fileEx_Parameter;
                        }
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_PLC, StringComparison.CurrentCultureIgnoreCase))
                        {
                            extension = Cmn_Resource.fileEx_PLC;
                        }
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_Scope, StringComparison.CurrentCultureIgnoreCase))
                        {
                            extension = Cmn_Resource.fileEx_Scope;
                        }
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_stickFwareUpgrade, StringComparison.CurrentCultureIgnoreCase))
                        {
                            extension = Cmn_Resource.fileEx_stickFwareUpgrade;
                        }
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_ExtraFeature_Install, StringComparison.CurrentCultureIgnoreCase))
                        {
                            extension = Cmn_Resource.fileEx_ExtraFeature_Install;
                        }
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_ExtraFeature_Request, StringComparison.CurrentCultureIgnoreCase))
                        {
                            extension = Cmn_Resource.fileEx_ExtraFeature_Request;
                        }
                    }
                    break;

                case FileTypeEnum.Parameter:
                    extension = Cmn_Resource.fileEx_Parameter;
                    break;

                case FileTypeEnum.PLC:
                    extension = Cmn_Resource.fileEx_PLC;
                    break;

                case FileTypeEnum.Scope:
                    extension = Cmn_Resource.fileEx_Scope;
                    break;

                case FileTypeEnum.FirmwareUpgradeFile:
                    extension = Cmn_Resource.fileEx_stickFwareUpgrade;
                    break;

                case FileTypeEnum.AllFromDrive:
                    checkAllFileTypes = true;
                    extension = "";
                    if (!string.IsNullOrEmpty(currentFileName))
                    {
                        foreach (var tmpExtension in extensionList)
                        {
                            // Takes the first listed extension found after the first character and
                            // removes that occurrence, keeping any text after it; a match at
                            // position 0 is ignored.
                            var index = currentFileName.LastIndexOf(tmpExtension, StringComparison.CurrentCultureIgnoreCase);
                            if (index > 0)
                            {
                                oldFilename = currentFileName.Remove(index,
                                    tmpExtension.Length);
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(oldFilename))
                    {
                        oldFilename = currentFileName;
                    }
                    break;
            }

            // For example, a name made of "motor" followed by the parameter extension starts the
            // prompt at "motor"; if the extension appears only at the start or not at all, the
            // full name is shown.
            if (!string.IsNullOrEmpty(extension) && !string.IsNullOrEmpty(currentFileName))
            {
                var index = currentFileName.LastIndexOf(extension, StringComparison.CurrentCultureIgnoreCase);
                oldFilename = index > 0
                    ? currentFileName.Remove(index, extension.Length)
                    : currentFileName;
            }
            var NewFileName = currentFileName;
            var RenameFileAgain = false;

            // Repeats until a valid, free name is chosen or the user picks overwrite; each pass
            // shows the prompt again with the original starting value, not the last typed name.
            do
            {
                var prompt = await
                    currentPage.DisplayPromptAsync(Resource.Generic_FileNameSelectionTitle, Resource.Generic_SaveAsString
                        , Resource.Generic_Confirm_string, Resource.Generic_CancelString, initialValue: oldFilename);

                //tratar a resposta
                if (!string.IsNullOrEmpty(prompt))
                {
                    // Names holding any invalid character are rejected with an error alert and the
                    // prompt is shown again.
                    if (prompt.IndexOfAny(InvalidFilenameChars) >= 0)
                    {
                        await currentPage.DisplayAlert(Resource.Generic_ErrorString,
                            string.Format(Resource.Generic_InvalidFileName,
                                prompt),
                            Resource.Generic_OkString);
                        RenameFileAgain = true;
                    }
                    else if (checkAllFileTypes)
                    {
                        // For AllFromDrive the returned name has no extension; the loop only warns
                        // about the first extension that already exists, and choosing overwrite
                        // ends the loop with that bare name.
                        NewFileName = prompt;
                        RenameFileAgain = false;
                        var tmp = NewFileName;
                        foreach (var tmpExtension in extensionList)
                        {
                            tmp = prompt + tmpExtension;
                            if (DoesFileExist(tmp))
                            {
                                RenameFileAgain = await FileExistsMessage(currentPage,
                                    tmp);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The extension is appended to the typed name, and the combined name is
                        // what is checked for a clash and returned.
                        NewFileName = prompt + extension;

                        if (DoesFileExist(NewFileName))
                        {
                            RenameFileAgain = await FileExistsMessage(currentPage,
                                NewFileName);
                        }
                        else
                        {
                            RenameFileAgain = false;
                        }
                    }
                }
                else
                {
                    // A cancelled prompt returns null and an empty answer returns an empty string;
                    // both end the whole operation with an empty result.
                    return "";
                }
            } while (RenameFileAgain);

            return NewFileName;
        }

        /// <summary>
        /// Returns true when the user taps Rename, which makes GetNewFileName prompt again, and
        /// false for Overwrite, which accepts the existing name.
        /// </summary>
        private static async Task<bool> FileExistsMessage(Page currentPage,
            string newFileName)
        {
            return await currentPage.DisplayAlert(Resource.Generic_Warning.ToUpper(),
                newFileName + " " + Resource.ManageParameters_NameAlreadyExists,
                Resource.Generic_Rename,
                Resource.Generic_Overwrite);
        }

        /// <summary>
        /// Renames by copy and delete: the new name is chosen with the unknown file type, so the
        /// extension comes from the current name, then the bytes are written under it and the
        /// original is removed.
        /// </summary>
        public async Task<string> RenameFile(string currentFileName,
            Page PageBeingUsed)
        {
            var newFileName = await GetNewFileName(currentFileName,
                PageBeingUsed,
                FileTypeEnum.UnKnown);

            if (string.IsNullOrEmpty(newFileName))
            {
                return "";
            }

            var bytes = readBytes(currentFileName);

            var renamedFile = await SaveFile(newFileName,
                bytes,
                PageBeingUsed);

            // The original is deleted only when saving succeeded and the new name differs exactly,
            // case included, from the old file name part, so saving a file over itself keeps it.
            if (!string.IsNullOrEmpty(renamedFile)
                && !string.Equals(renamedFile, Path.GetFileName(currentFileName), StringComparison.Ordinal))
            {
                Delete(currentFileName);
            }

            return renamedFile;
        }

        #endregion

        #region Compress

        /// <summary>
        ///     Compress receive folder path and zip file name
        ///     and zip the folder on cache directory
        ///     avoid problems of compressed file directory not accessible
        /// </summary>
        /// <param name="folderPath">folder need to be ziped</param>
        /// <param name="zipFileName">zip file name</param>
        /// <param name="zipFilePath">path the zip file was created</param>
        /// <returns>bool success or not</returns>
        public static bool CompressFolder(string folderPath, string zipFileName, out string zipFilePath)
        {
            zipFilePath = string.Empty;
            // Output goes into an Export folder under the app cache, which is deleted first to
            // clear older output; a failure to delete it is ignored.
            var outputFolder = Path.Combine(FileSystem.CacheDirectory, "Export");

            //remove folder directory with all files to make sure that a new file is being generated
            try
            {
                if (Directory.Exists(outputFolder))
                    Directory.Delete(outputFolder, true);
            }
            catch (Exception)
            {

            }

            //create a new folder
            Directory.CreateDirectory(outputFolder);
            var tempZipFilePath = Path.Combine(outputFolder, zipFileName);

            if (File.Exists(tempZipFilePath))
                File.Delete(tempZipFilePath);

            try
            {
                // includeBaseDirectory true puts the source folder itself as the top entry inside
                // the archive; Fastest trades archive size for speed.
                ZipFile.CreateFromDirectory(folderPath, tempZipFilePath, CompressionLevel.Fastest, true);
                // Set only after the archive is written, so a failed zip leaves the out value
                // empty and the method returns false.
                zipFilePath = tempZipFilePath;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return !String.IsNullOrEmpty(zipFilePath);
        }
        #endregion
    }
}
