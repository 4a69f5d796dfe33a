/*
 * Checks that the sample E drive file is read only while its signature holds. SamplePath walks up
 * from the test binaries to the sample store in the source tree. One test reads the file's header
 * values and parsed definition through DdfQuickRead. The other writes a copy to a temporary file
 * and edits its data without signing it again.
 */
using System;
using System.IO;
using System.Text;
using WelriVik.Downloads;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// Signed drive definitions as the app reads them: the sample store's E drive file, checked
    /// with APP_Resource.RSA_PublicKey.
    /// </summary>
    public class DriveDefinitionTests
    {
        private static string SamplePath
        {
            get
            {
                // Walks up one folder at a time until a folder holds stubs/WebReference/store, so
                // the test finds the sample store from whichever build output folder it runs in.
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "WebReference", "store")))
                {
                    dir = dir.Parent;
                }
                return Path.Combine(dir.FullName, "stubs", "WebReference", "store", "E3-230V_01_V0310.ddfs");
            }
        }

        [Fact]
        public void SignedSampleLoadsWithItsVersionTypeCodeAndDefinition()
        {
            var ddf = new DdfQuickRead(SamplePath);

            Assert.Equal("E3-230V", ddf.DriveId);
            Assert.Equal(3.10m, ddf.FirmwareVersion);
            Assert.Equal(0x1101, ddf.DriveTypeCode);
            Assert.Equal(1, ddf.DriveFileVersion);
            Assert.Equal("E3-230V", ddf.Definition.driveID);
            Assert.Equal(new[] { "Monitoring", "Basic parameters", "Extended parameters" },
                Array.ConvertAll(ddf.Definition.paramSet[0].groups, g => g.groupName));
            // The third item of the "Extended parameters" group must come out as a composite
            // parameter, not a plain one.
            Assert.IsType<compositeParameterType>(ddf.Definition.paramSet[0].groups[2].Items[2]);
            Assert.Equal("0x2203", ddf.Definition.paramSet[0].driveCode[2].code);
        }

        /// <summary>
        /// A signed file saved again as a download saves it still loads; once its data is changed
        /// it is refused.
        /// </summary>
        [Fact]
        public void ChangedFileIsRefused()
        {
            var signed = SignedDataTransfer.Deserialize(SamplePath);
            // A GUID name keeps each run's copy apart, and the finally block deletes it even when
            // an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ddfs");
            try
            {
                signed.Serialize(path);
                Assert.Equal("E3-230V", new DdfQuickRead(path).DriveId);

                string xml = Encoding.UTF8.GetString(signed.Data);
                // Only the data changes and the old signature is kept, so the signature no longer
                // matches the bytes.
                signed.Data = Encoding.UTF8.GetBytes(xml.Replace("firmwareVersion=\"3.10\"", "firmwareVersion=\"3.20\""));
                signed.Serialize(path);
                var ddf = new DdfQuickRead(path);

                // A refused file gives no header values: DriveId stays null and FirmwareVersion
                // stays 0.
                Assert.Null(ddf.DriveId);
                Assert.Equal(0m, ddf.FirmwareVersion);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
