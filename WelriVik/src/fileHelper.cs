/*
 * Gives shared code one file API by forwarding its basic file operations to the IFileHelper
 * implementation registered with Xamarin.Forms DependencyService, and adds interactive save and
 * rename flows on top. SaveFile and RenameFile both get their target name from GetNewFileName,
 * which prompts the user in a loop until the name has no invalid characters and either does not
 * clash with an existing file or the user chooses to overwrite. SaveFile then writes the bytes and
 * reports success or failure in an alert. RenameFile saves a copy under the new name and deletes
 * the old file afterwards. An empty string returned from these flows means the user cancelled or
 * the write failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelriVik.Globalisation;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace WelriVik
{
    /// <summary>
    /// Callers that need prompts, alerts or renaming use this wrapper; the plain members return
    /// whatever the registered implementation returns.
    /// </summary>
    class fileHelper : IFileHelper
    {
        /// <summary>
        /// Resolved once, when the instance is constructed, and shared by every forwarding member
        /// below.
        /// </summary>
        readonly IFileHelper _fileHelper = DependencyService.Get<IFileHelper>();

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
            _fileHelper.WriteText(filename, text);
        }

        public string ReadText(string filename)
        {
            return _fileHelper.ReadText(filename);
        }

        public void ClearDdfsFolder()
        {
            _fileHelper.ClearDdfsFolder();
        }

        public bool WriteDdfsFileToPhone(string fileName, byte[] Contents)
        {
            return _fileHelper.WriteDdfsFileToPhone(fileName, Contents);
        }

        public IEnumerable<string> GetDDFSFiles()
        {
            return _fileHelper.GetDDFSFiles();
        }

        public IEnumerable<string> GetFiles()
        {
            // The platform listing is reduced to bare file names and copied into a list, so
            // DoesFileExist and other callers compare names without folders.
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
            return _fileHelper.readBytes(filename);
        }

        public void writeBytes(string filename, byte[] bytes, string folderName)
        {
            _fileHelper.writeBytes(filename, bytes, folderName);
        }

        public void writeBytes(string filename, byte[] bytes)
        {
            _fileHelper.writeBytes(filename, bytes);
        }


        /// <summary>
        /// Compares with default, case-sensitive ordinal string equality against the bare names
        /// from GetFiles, so the candidate must include its extension; a fresh listing is fetched
        /// on every call.
        /// </summary>
        public bool DoesFileExist(string filename) => GetFiles().Contains(filename);

        /// <summary>
        /// Taken once from the running platform and reused to reject typed names in GetNewFileName.
        /// </summary>
        private static readonly char[] InvalidFilenameChars = Path.GetInvalidFileNameChars();

        /// <summary>
        /// <b>Handles the file save dialog and saving a file</b>
        /// <para>Sets the file name automatically unless instructed not to</para>
        /// </summary>
        /// <param name="filename">the filename</param>
        /// <param name="bytes">the file to save</param>
        /// <param name="currentPage">Current Page Displayed</param>
        /// <param name="fileType">formats the name given to the file to be displayed on the explorer screen</param>
        /// <param name="onlyReNaming">Just saves the file with a possible new name.  Won't search for possible repeated name or anything</param>
        /// <returns></returns>
        public async Task<string> SaveFile(string filename, byte[] bytes, Page currentPage, FileTypeEnum fileType, bool onlyReNaming = false)
        {
            // With onlyReNaming the given name is used as is, with no prompt and no overwrite
            // check; otherwise the user picks the name.
            var newFilename = onlyReNaming ? filename : await GetNewFileName(filename, currentPage, fileType);

            // An empty name means the prompt was cancelled, so nothing is written and no alert is
            // shown.
            if (string.IsNullOrEmpty(newFilename)) return "";
            try
            {
                // Writes to the default location through the two-argument overload; an exception
                // from either the write or the success alert is caught below.
                writeBytes(newFilename, bytes);
                await currentPage.DisplayAlert(Resource.Generic_Success_string.ToUpper(), Resource.Generic_SaveSucessful, Resource.Generic_OkString);
                return newFilename;
            }
            catch
            {
                await currentPage.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_SaveFailed, Resource.Generic_OkString);
                // A failed write is reported to the caller the same way as a cancellation, as an
                // empty string.
                return "";
            }
        }


        /// <summary>
        /// Used by RenameFile, whose name has already been chosen and checked, so onlyReNaming is
        /// passed to skip a second prompt.
        /// </summary>
        private Task<string> SaveFile(string newFileName, byte[] fileBytes, Page pageBeingUsed)
        {
            return SaveFile(newFileName, fileBytes, pageBeingUsed, FileTypeEnum.UnKnown, true);
        }

        private async Task<string> GetNewFileName(string currentFileName, Page currentPage, FileTypeEnum fileType = FileTypeEnum.UnKnown)
        {
            // Only these three extensions are used for AllFromDrive, both to strip the current
            // name and to test for existing files.
            List<string> extensionList = new List<string> { Cmn_Resource.fileEx_Parameter, Cmn_Resource.fileEx_PLC, Cmn_Resource.fileEx_Scope };
            string extension = "";
            string oldFilename = "";
            // When set, the typed name is returned without any extension and is checked against
            // every extension in extensionList.
            var checkAllFileTypes = false;

            switch (fileType)
            {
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
                // The first listed extension found in the name is cut out so the prompt shows the
                // bare name; if none is found, the whole name is shown.
                case var sa when sa == FileTypeEnum.AllFromDrive:
                    {
                        checkAllFileTypes = true;
                        extension = "";
                        if (!String.IsNullOrEmpty(currentFileName))
                        {
                            foreach (string str in extensionList)
                            {
                                var index = currentFileName.LastIndexOf(str, StringComparison.CurrentCultureIgnoreCase);
                                // A match at position 0 counts as not found, so a name that begins
                                // with the extension is shown whole.
                                if (index > 0)
                                {
                                    oldFilename = currentFileName.Remove(index, str.Length);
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
                // The extension is inferred from the name's ending. A name with none of these
                // endings, a null name, or any other enum value leaves both extension and
                // oldFilename empty, so the prompt starts blank.
                case FileTypeEnum.UnKnown:
                    if (!string.IsNullOrEmpty(currentFileName))
                    {
                        if(currentFileName.EndsWith(Cmn_Resource.fileEx_Parameter, StringComparison.CurrentCultureIgnoreCase))
                            extension = Cmn_Resource.fileEx_Parameter;
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_PLC, StringComparison.CurrentCultureIgnoreCase))
                            extension = Cmn_Resource.fileEx_PLC;
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_Scope, StringComparison.CurrentCultureIgnoreCase))
                            extension = Cmn_Resource.fileEx_Scope;
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_stickFwareUpgrade, StringComparison.CurrentCultureIgnoreCase))
                            extension = Cmn_Resource.fileEx_stickFwareUpgrade;
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_ExtraFeature_Install, StringComparison.CurrentCultureIgnoreCase))
                            extension = Cmn_Resource.fileEx_ExtraFeature_Install;
                        else if (currentFileName.EndsWith(Cmn_Resource.fileEx_ExtraFeature_Request, StringComparison.CurrentCultureIgnoreCase))
                            extension = Cmn_Resource.fileEx_ExtraFeature_Request;
                    }
                    break;
                default:
                    break;
            }

            // For a fixed extension, its last occurrence is cut out to give the prompt's starting
            // text; for example, "pump" followed by the extension gives "pump". If the extension
            // is not found after position 0, the whole name is shown.
            if (!string.IsNullOrEmpty(extension) && !string.IsNullOrEmpty(currentFileName))
            {
                var index = currentFileName.LastIndexOf(extension, StringComparison.CurrentCultureIgnoreCase);
                if (index > 0)
                {
                    oldFilename = currentFileName.Remove(index, extension.Length);
                }
                else
                {
                    oldFilename = currentFileName;
                }
            }


            // Holds the incoming name until a prompt is accepted; every accepted path overwrites
            // it before the loop can end.
            string NewFileName = currentFileName;

            bool RenameFileAgain = false;
            do
            {
                var config = new PromptConfig();
                config.SetCancelText(Resource.Generic_CancelString);
                config.SetOkText(Resource.Generic_Confirm_string);
                config.SetMessage(Resource.Generic_SaveAsString);
                config.SetTitle(Resource.Generic_FileNameSelectionTitle);
                config.SetInputMode(InputType.Default);
                // Every round starts again from the same stripped name, not from the text typed
                // last time.
                config.SetText(oldFilename);



                // Ok is false when the user presses the cancel button, which ends the flow with an
                // empty string.
                var promptResult = await UserDialogs.Instance.PromptAsync(config);

                if (promptResult.Ok)
                {
                    // A name containing any invalid file-name character is reported and prompted
                    // again; continue in a do-while jumps to the loop condition, which has just
                    // been set to true.
                    if (promptResult.Text.IndexOfAny(InvalidFilenameChars) >= 0)
                    {
                        await currentPage.DisplayAlert(Resource.Generic_ErrorString, string.Format(Resource.Generic_InvalidFileName, promptResult.Text), Resource.Generic_OkString);
                        RenameFileAgain = true;
                        continue;
                    }
                    // The existence check stops at the first extension that already has a file and
                    // asks the user only once.
                    if (checkAllFileTypes)
                    {
                        NewFileName = promptResult.Text;
                        var fileNameComplete = NewFileName;
                        RenameFileAgain = false;
                        foreach (var ext in extensionList)
                        {
                            fileNameComplete = promptResult.Text + ext;
                            if (DoesFileExist(fileNameComplete))
                            {
                                // FileExistsMessage returns true for Rename, which repeats the
                                // prompt, and false for Overwrite, which ends the loop and keeps
                                // the clashing name.
                                RenameFileAgain = await FileExistsMessage(currentPage, fileNameComplete);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The chosen extension is appended to the typed text; with an empty
                        // extension the text is used as typed.
                        NewFileName = promptResult.Text + extension;
                        if (DoesFileExist(NewFileName))
                        {
                            RenameFileAgain = await FileExistsMessage(currentPage, NewFileName);
                        }
                        else
                        {
                            RenameFileAgain = false;
                        }
                    }
                }
                else
                {
                    //CANCEL RENAMING  THE FILE
                    return "";
                }
            } while (RenameFileAgain);

            return NewFileName;
        }


        /// <summary>
        /// DisplayAlert returns true for the accept button, here Rename, and false for the cancel
        /// button, here Overwrite.
        /// </summary>
        private static async Task<bool> FileExistsMessage(Page currentPage, string newFileName)
        {
            return await currentPage.DisplayAlert(
                Resource.Generic_Warning.ToUpper(),
                newFileName + " " + Resource.ManageParameters_NameAlreadyExists,
                Resource.Generic_Rename,
                Resource.Generic_Overwrite);
        }

        public async Task<string> RenameFile(string currentFileName, Page PageBeingUsed)
        {
            // No file type is passed, so the extension is inferred from the current name's ending,
            // as in the UnKnown case.
            var newFileName = await GetNewFileName(currentFileName, PageBeingUsed);

            if (string.IsNullOrEmpty(newFileName)) return "";
            // Reads the whole existing file into memory before the copy is written.
            var oldFileBytes = readBytes(currentFileName);

            var renamedFile = await SaveFile(newFileName, oldFileBytes, PageBeingUsed);
            // The old file is deleted only after a non-empty save result, and only when the new
            // name differs from the old one by ordinal comparison, so choosing the same name and
            // overwriting leaves the file in place.
            if (!string.IsNullOrEmpty(renamedFile) && !string.Equals(renamedFile, currentFileName, StringComparison.Ordinal))
            {
                Delete(currentFileName);
            }

            return renamedFile;
        }
    }
}
