/*
 * Builds and checks device-bound feature codes. A phone GUID is derived from the device id, and a
 * request file holds that GUID's first eight bytes as a 20-digit number. Unlock lines are checked
 * by recomputing the expected numbers from the phone GUID, a fixed key GUID and the feature name.
 * A matching embedded-mode feature also switches that setting on when branding allows it.
 */
using WelriVik.Globalisation;
using WelriVik.Screens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Xamarin.Forms;

namespace WelriVik.Helpers
    {
    /// <summary>
    /// Request and enable extra features for this phone
    /// </summary>
    public class ExtraFeatures
        {
        /// <summary>
        /// Set once in the constructor; every request and check value derives from it.
        /// </summary>
        private readonly Guid _phoneGuid;
        private readonly IDeviceInfo _myDevice = CrossDeviceInfo.Current;
        private readonly Guid _key = Guid.Parse("00001101-0000-1000-8000-00805F9B34FB");

        public ExtraFeatures()
            {
            // _myDevice is already assigned by its field initializer before this body runs.
            _phoneGuid = ToGuid(_myDevice.Id.ToString());
            }

        /// <summary>
        /// Settings that should only be available to the main WelriVik app.
        /// </summary>
        /// <param name="Feature"></param>
        /// <param name="PageReferenced"></param>
        public void GenerateRequestForExtraFeature(ExtraFeaturesEnum Feature, Page PageReferenced)
            {
            // The request carries only the phone-derived number, and the file name is a resource
            // string plus the .dsreq extension.
            var encodedRequest = CreateEncodedRequest(_phoneGuid);

            fileHelper FileHelper = new fileHelper();
            FileHelper.WriteText(Resource.About_DeviceIdCreated + ".dsreq", encodedRequest);
            }

        private Guid ToGuid(string src)
            {
            byte[] stringbytes = Encoding.UTF8.GetBytes(src);
            // Pads with zero bytes or truncates to the 16 bytes a Guid needs: "abc" gets 13
            // trailing zeros, and ids sharing their first 16 bytes give the same GUID.
            Array.Resize(ref stringbytes, 16);
            return new Guid(stringbytes);
            }

        private string CreateEncodedRequest(Guid phoneGuid)
            {
            var theLong = ConvertGUIDToLong(phoneGuid);
            // Reinterprets the signed value as unsigned and zero-pads it to 20 digits, the width
            // of the largest ulong, so 42 becomes 00000000000000000042.
            return $"{(ulong)theLong:D20}";
            }

        private bool IsPhoneIDTheSame(string phoneIdFromFile)
            {
            var result = false;
            var phoneLong = ConvertGUIDToLong(_phoneGuid);
            var keyLong = ConvertGUIDToLong(_key);

            // The product of the two longs wraps on overflow in the default unchecked context and
            // is then compared as unsigned.
            var answerLong = (ulong)(phoneLong * keyLong);

            // Text that is not a valid unsigned number simply yields false.
            if (ulong.TryParse(phoneIdFromFile, out var phoneIdUlong))
                {
                result = phoneIdUlong == answerLong;
                }

            return result;
            }

        private ExtraFeaturesEnum ExtraFeatureSelected(string featureIdRequested, bool isTheSamePhone)
            {
            var feature = ExtraFeaturesEnum.None;

            if (!isTheSamePhone)
                {
                return feature;
                }

            var features = new List<ExtraFeaturesEnum> {ExtraFeaturesEnum.EmbeddedMode};

            foreach (var requestedFeature in features)
                {
                if (requestedFeature != ExtraFeaturesEnum.None)
                    {
                    var featureLong = ConvertGUIDToLong(ToGuid(requestedFeature.ToString()));
                    var keyLong = ConvertGUIDToLong(_key);
                    var phoneLong = ConvertGUIDToLong(_phoneGuid);

                    // Multiplication binds tighter than &, so this is (featureLong * keyLong)
                    // masked with phoneLong.
                    var answerLong = (ulong)(featureLong * keyLong & phoneLong);

                    // A non-numeric or mismatching code moves on to the next candidate, and the
                    // first match wins.
                    if (!ulong.TryParse(featureIdRequested, out var featureIdUlong) || featureIdUlong != answerLong)
                        {
                        continue;
                        }

                    feature = requestedFeature;
                    break;
                    }
                }

            // The setting is turned on only when branding supports extra features, but the matched
            // feature is returned either way.
            if (feature == ExtraFeaturesEnum.EmbeddedMode && App.BrandingData.SupportsExtraFeatures)
                {
                Settings.EmbeddedMode = true;
                }

            return feature;
            }

        /// <summary>
        /// Remove all extra features
        /// </summary>
        public void RemoveExtraFeatures()
            {
            Settings.EmbeddedMode = false;
            }

        /// <summary>
        /// Parses the embedded file and returns/enables any extra features setup
        /// </summary>
        /// <param name="fileString"></param>
        /// <returns>The features activated</returns>
        public List<ExtraFeaturesEnum> EnabledFeatures(string fileString)
            {
            var returnList = new List<ExtraFeaturesEnum>();
            // Blank lines are dropped, and both LF and CRLF line endings are accepted.
            var cleanLines = fileString.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var line in cleanLines)
                {
                // A valid line is 20 digits of phone answer, two unread separator characters, then
                // 20 digits of feature answer: 20 + 2 + 20 = 42.
                if (line.Length == 42)
                    {
                    var phoneIdFromFile = line.Substring(0, 20);
                    var featureIdRequested = line.Substring(22, 20);

                    if (IsPhoneIDTheSame(phoneIdFromFile))
                        {
                        var featuresEnabled = ExtraFeatureSelected(featureIdRequested, true);
                        // When the phone part matches but no feature does, None is still added to
                        // the list.
                        returnList.Add(featuresEnabled);
                        }
                    }
                }

            return returnList;
            }

        private long ConvertGUIDToLong(Guid guid)
            {
            // Uses the first eight bytes of the GUID in the byte order that ToByteArray gives.
            return BitConverter.ToInt64(guid.ToByteArray(), 0);
            }
        }
    }
