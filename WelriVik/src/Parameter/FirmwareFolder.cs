using PCLExt.FileStorage;
using PCLExt.FileStorage.Folders;
using WelriVik.Helpers;
using Xamarin.Essentials;
using System;
using WelriVik.Globalisation;

namespace WelriVik.Parameter {
    internal class FirmwareFolder : BaseFolder {

        internal FirmwareFolder() : base(new FolderFromPath(new fileHelper().folderPath(false))) {
        }

        internal StickUpgradeInfo GetFileNameOfNewerOptistickFirmware(int svnOfStick) {

            var stickUpgradeInfo = new StickUpgradeInfo() {
                UpgradeFilename = "",
                IsUpgradeMandatory = ((int.Parse(Cmn_Resource.OptiStick_Min_SVN) > svnOfStick)),
                NeedToUpdateFilesFromNetwork = false,
                IsUpgradeAvailable = false
            };

            // Without smart updates the result reports nothing available and nothing to fetch.
            if (!App.Features.IsOptistickSmartUpdatesAllowed) {
                // Never a requirement to update if unconfigured, therefore override any manadatory upgrade logic.
                stickUpgradeInfo.IsUpgradeMandatory = false;
                return stickUpgradeInfo;
            }

            int maxFileSvnFound = 0;

            foreach (IFile file in GetFiles("*")) {
                if (file.Name.IndexOf(Cmn_Resource.fileEx_stickFwareUpgrade, System.StringComparison.OrdinalIgnoreCase) >= 0) {

                    var stickFile = new OptiStickFirmwareFile(file);

                    if (stickFile.IsValidFirmwareFile) {
                        int fileSvn = stickFile.FileSvn;

                        // Compare the currently installed firmware with the available firmware, if
                        // the available version is newer then it will be the filename that is returned.
                        // We always call this function, however check the return value to see if we should act upon it.

                        if ((svnOfStick <= fileSvn) && (maxFileSvnFound <= fileSvn)) {
                            // This is the newest file so far.
                            maxFileSvnFound = fileSvn;

                            stickUpgradeInfo.UpgradeFilename = stickFile.Name;
                            stickUpgradeInfo.NewStickFirmwareVersionString = stickFile.FirmwareVersionString;
                            stickUpgradeInfo.IsUpgradeAvailable = true;
                        }
                    }
                }
            }

            // Clears the flag set when only files at the installed revision were found. When no
            // file matched, maxFileSvnFound stays 0, so a stick revision of 0 also lands here.
            if (svnOfStick == maxFileSvnFound) {
                stickUpgradeInfo.IsUpgradeAvailable = false;
            }

            // Asks for a network fetch when no local file reaches the minimum revision, including
            // when none were found.
            if (int.Parse(Cmn_Resource.OptiStick_Min_SVN) > maxFileSvnFound) {
                stickUpgradeInfo.NeedToUpdateFilesFromNetwork = true;
            }

            return stickUpgradeInfo;
        }
    }
}
