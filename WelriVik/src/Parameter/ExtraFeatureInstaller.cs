/*
 * Wraps two kinds of extra-feature files from file storage for display. The installer file reports
 * the list of extra features its text enables, and the request file shows its raw text. Both use
 * the same icon and read the file by name on every access.
 */
using PCLExt.FileStorage;
using WelriVik.Screens;

namespace WelriVik.Parameter {
    public class ExtraFeatureInstallerFile : BaseFile {
        public ExtraFeatureInstallerFile(IFile file) : base(file) {
        }

        public string IconSource { get { return @"Composite_Stick.png"; } }

        /// <summary>
        /// Read again on each get. When at least one feature is enabled, the result is the
        /// added-features heading followed by each feature name on its own CRLF line; otherwise it
        /// is the failure message.
        /// </summary>
        public string FileContents {
            get {
                Helpers.fileHelper fileHelper = new Helpers.fileHelper();
                string resultMessage;
                var installerFileContents = fileHelper.ReadText(Name);

                var extraFeaturesHandler = new Helpers.ExtraFeatures();
                var enabledExtraFeaturesList = extraFeaturesHandler.EnabledFeatures(installerFileContents);

                string addedFeatures = Globalisation.Resource.ManageParameter_FeaturesAdded;
                if (enabledExtraFeaturesList.Count > 0) {
                    foreach (ExtraFeaturesEnum feature in enabledExtraFeaturesList) {
                        addedFeatures += "\r\n" + feature.ToString();
                    }
                    resultMessage = addedFeatures;
                } else {
                    resultMessage = Globalisation.Resource.ManageParameter_FeaturesAddedFailed;
                }

                return resultMessage;
            }
        }

    }

    public class ExtraFeatureRequestFile : BaseFile {
        public ExtraFeatureRequestFile(IFile file) : base(file) {
        }

        public string IconSource { get { return @"Composite_Stick.png"; } }

        public string FileContents {
            get {
                Helpers.fileHelper fileHelper = new Helpers.fileHelper();
                // No caching: the file text is read again each time this is accessed.
                return fileHelper.ReadText(Name);
            }
        }
    }

}
