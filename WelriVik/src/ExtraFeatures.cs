/*
 * Ties optional features to one phone through numeric codes derived from GUIDs. The device ID is
 * turned into a GUID once at construction. GenerateRequestForExtraFeature writes a 20-digit code
 * for this phone to a request file. EnabledFeatures checks key-file lines against products of this
 * phone's value, a fixed key GUID and each feature name, and turns on embedded mode when a line
 * matches and branding allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace WelriVik
{
    public class ExtraFeatures
    {
        private readonly Guid _phoneGuid;
        private readonly Plugin.DeviceInfo.Abstractions.IDeviceInfo _myDevice = CrossDeviceInfo.Current;
        private readonly Guid _key = Guid.Parse("00001101-0000-1000-8000-00805F9B34FB");

        public ExtraFeatures()
        {
            _phoneGuid = ToGuid(_myDevice.Id.ToString());
        }



        public void GenerateRequestForExtraFeature(ExtraFeaturesEnum Feature, Page PageReferenced)
        {
            var request = CreateEncodedRequest(_phoneGuid);
            fileHelper fileHelper = new fileHelper();
            fileHelper.WriteText(Globalisation.Resource.About_DeviceIdCreated + ".dsreq", request);
        }

        /// <summary>
        /// The UTF-8 bytes are cut or zero-padded to the 16 that the Guid constructor needs;
        /// "EmbeddedMode" gives 12 bytes plus four zeros.
        /// </summary>
        private Guid ToGuid(string src)
        {
            var stringbytes = System.Text.Encoding.UTF8.GetBytes(src);
            Array.Resize(ref stringbytes, 16);
            return new Guid(stringbytes);
        }

        private string CreateEncodedRequest(Guid phoneGuid)
        {
            var guidLong = ConvertGUIDToLong(phoneGuid);
            // Casting to UInt64 turns negative values into large positive ones, and D20 pads to 20
            // digits, the width of UInt64.MaxValue, so the code is always 20 characters.
            return string.Format("{0:D20}", (UInt64)guidLong);
        }

        private bool IsPhoneIDTheSame(string phoneIdFromFile)
        {
            bool isGuidEqual = false;
            var value1 = ConvertGUIDToLong(_phoneGuid);
            var value2 = ConvertGUIDToLong(_key);

            // The product of the phone and key values, taken as unsigned, must equal the first
            // field of a key-file line; text that fails to parse gives false.
            ulong mult = (ulong)(value1 * value2);

            if (ulong.TryParse(phoneIdFromFile, out var phoneId))
            { isGuidEqual = phoneId == mult; }

            return isGuidEqual;
        }

        private ExtraFeaturesEnum ExtraFeatureSelected(string featureIdRequested, bool isTheSamePhone)
        {
            ExtraFeaturesEnum ExtraFeatureReturned = ExtraFeaturesEnum.None;

            if (!isTheSamePhone)
            {
                return ExtraFeatureReturned;
            }

            var featureList = new List<ExtraFeaturesEnum>() { ExtraFeaturesEnum.EmbeddedMode };

            foreach (var feature in featureList)
            {
                if (feature != ExtraFeaturesEnum.None)
                {
                    var value1 = ConvertGUIDToLong(ToGuid(feature.ToString()));
                    var value2 = ConvertGUIDToLong(_key);
                    var value3 = ConvertGUIDToLong(_phoneGuid);

                    // Multiplication binds tighter than &, so the feature value times the key
                    // value is masked with the phone value.
                    ulong mult = (ulong)(value1 * value2 & value3);

                    if (ulong.TryParse(featureIdRequested, out var intValue) && intValue == mult)
                    {
                        ExtraFeatureReturned = feature;
                        break;
                    }
                }
            }

            if (ExtraFeatureReturned == ExtraFeaturesEnum.EmbeddedMode)
            {
                // Embedded mode is switched on only when branding supports extra features, but the
                // feature is returned either way.
                if (App.BrandingData.SupportsExtraFeatures)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    Helpers.Settings.EmbeddedMode = true;
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }

            return ExtraFeatureReturned;
        }


        public void RemoveExtraFeatures()
        {
            Helpers.Settings.EmbeddedMode = false;
        }

        public List<ExtraFeaturesEnum> EnabledFeatures(string fileString)
        {
            var returnedList = new List<ExtraFeaturesEnum>();

            var lines = fileString.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            foreach (var item in lines)
            {
                // Only 42-character lines count: characters 0-19 are the phone code, 20-21 are
                // skipped and 22-41 are the feature code.
                if (item.Length == 42)
                {
                    var phoneIdOnKeyFile = item.Substring(0, 20);
                    var enabledExtraFeatureIdFromKeyFile = item.Substring(22, 20);

                    if (IsPhoneIDTheSame(phoneIdOnKeyFile))
                    {
                        var featureId = ExtraFeatureSelected(enabledExtraFeatureIdFromKeyFile, true);
                        // A line whose phone code matches but whose feature code does not adds
                        // None to the list.
                        returnedList.Add(featureId);
                    }
                }
            }

            return returnedList;
        }

        private long ConvertGUIDToLong(Guid guid)
        {
            // For GUIDs built by ToGuid, this is the first eight bytes of the source string read
            // as a 64-bit integer in the platform's byte order.
            return BitConverter.ToInt64(guid.ToByteArray(), 0);
        }
    }
}
