/*
 * Builds drives from definition XML through DDF_functions and checks their groups, parameters,
 * defaults, ranges, lists and hide conditions. It then carries edited parameter sets through the
 * compressed parameter file and through the copy-stick image, and checks the values on the rebuilt
 * drive. TinyDefinition is parsed inline. The other tests load sample .ddfs files from
 * stubs/WebReference/store via LoadSample, which also makes that sample the only definition in
 * App's list. BuildDrive, SampleDrive and Find keep the setup short.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WelriVik.Communications;
using WelriVik.CopyStick;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The drive and parameter model: a drive's groups and parameters built from its definition,
    /// and the parameter file that carries its values (App's definitions list and the phone's language setting: a
    /// fresh phone).
    /// </summary>
    [Collection("Phone")]
    public class ParameterModelTests
    {
        /// <summary>
        /// Group 0 is marked writeToDrive='false'. In group 1, parameter 1 is hidden while list
        /// parameter 2 is 1, and its default depends on IS_KW. The driveCode element carries
        /// 0x2301, the rating code that BuildDrive sets.
        /// </summary>
        private const string TinyDefinition =
            @"<DriveDefinition xmlns='http://www.elrivia.co.uk/DriveDefinition.xsd' driveCommsProtocol='P2' driveID='T1'
                  driveTypeCode='0x2101' firmwareVersion='1.00' fileVersion='1' outputPhases='3'>
                <paramSet language='en'>
                  <groups groupName='Status' groupNumber='0' writeToDrive='false'>
                    <rangeParameter paramNumber='1' readonly='true'><name>Output current</name><displayResolution internalValueMin='0' internalValueMax='65535' displayResolution='0' /></rangeParameter>
                  </groups>
                  <groups groupName='Basic' groupNumber='1'>
                    <rangeParameter paramNumber='1' isHidden='PARAM_VALUE(1, 2).Current == 1'>
                      <name>Maximum frequency</name>
                      <defaultValue>if (IS_KW) { 500; } else { 600; }</defaultValue>
                      <validRanges>0 .. 5000</validRanges>
                      <displayResolution internalValueMin='0' internalValueMax='65535' displayResolution='0' />
                    </rangeParameter>
                    <listParameter paramNumber='2'>
                      <name>Hide maximum</name>
                      <option><optionText>No</optionText><optionValue>0</optionValue></option>
                      <option><optionText>Yes</optionText><optionValue>1</optionValue></option>
                      <defaultValue>0</defaultValue>
                    </listParameter>
                  </groups>
                  <driveCode code='0x2301' size='2' power_kW='0.75' power_HP='1' voltage_kW='400' voltage_HP='460' />
                </paramSet>
                <paramDescriptions language='en'>
                  <description groupNumber='1' paramNumber='1'>Upper limit of the output frequency.</description>
                </paramDescriptions>
              </DriveDefinition>";

        public ParameterModelTests(PhoneFixture phone)
        {
            phone.Fresh();
        }

        /// <summary>
        /// GetParameterGroupsFromDDF returns a DriveDetails with GroupParameters filled, and the
        /// tests use that result in place of the drive passed in.
        /// </summary>
        private static DriveDetails BuildDrive(DriveDefinition definition, bool isKw)
        {
            var drive = new DriveDetails { DriveDefinition = definition, DriveTypeName = definition.driveID, DriveRatingCode = 0x2301, IsKw = isKw };
            return new DDF_functions().GetParameterGroupsFromDDF(drive);
        }

        private static Parameter.Parameter Find(DriveDetails drive, int group, int number)
        {
            // Throws unless exactly one group and one parameter match, so a wrong number fails the
            // test at once.
            return drive.GroupParameters.Single(g => g.groupNumber == group).driveParams.Single(p => p.ParameterNumber == number);
        }

        [Fact]
        public void GroupsAndParametersAreBuiltWithRangesListsAndVisibility()
        {
            var definition = new DDF_functions().GetDriveDefinition(XDocument.Parse(TinyDefinition));
            var drive = BuildDrive(definition, isKw: true);

            Assert.Equal(new[] { 0, 1 }, drive.GroupParameters.Select(g => g.groupNumber));
            // writeToDrive='false' on group 0 makes it the read-only group.
            Assert.True(drive.GroupParameters[0].isReadOnlyGroup);
            Assert.False(drive.GroupParameters[1].isReadOnlyGroup);

            var maximum = (RangeParameter)Find(drive, 1, 1);
            Assert.Equal("Maximum frequency", maximum.ShortDescription);
            Assert.Equal("Upper limit of the output frequency.", maximum.LongDescription);
            // The default is the defaultValue script run for this drive: IS_KW true gives 500, and
            // the drive built with isKw false gives 600.
            Assert.Equal(500, maximum.GetInternalDefault_DDF(0));
            Assert.Equal(600, Find(BuildDrive(definition, isKw: false), 1, 1).GetInternalDefault_DDF(0));
            // 5001 lies outside the valid range 0 .. 5000 and is refused. 4000 is taken and, with
            // display resolution 0, stored as internal 4000.
            Assert.False(maximum.SetDisplayCurrent(0, "5001"));
            Assert.True(maximum.SetDisplayCurrent(0, "4000"));
            Assert.Equal(4000, maximum.GetInternalCurrent(0));

            var hide = (ListParameter)Find(drive, 1, 2);
            Assert.Equal(new[] { "No", "Yes" }, hide.GetOptionList());
            Assert.True(maximum.ShowParameter);
            // Picking "Yes" stores option value 1, which makes parameter 1's isHidden expression
            // true. So ShowParameter, read again below, is now false.
            Assert.True(hide.SetDisplayCurrent("Yes"));
            Assert.Equal(1, hide.GetInternalCurrent(0));
            Assert.Equal("Yes", hide.DisplayValue_current);
            Assert.False(maximum.ShowParameter);
        }

        private static DdfQuickRead LoadSample(string file = "P2-400V_01_V0240.ddfs")
        {
            // Walks up from the test output folder until it finds a folder holding
            // stubs/WebReference/store.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "WebReference", "store")))
            {
                dir = dir.Parent;
            }
            var sample = new DdfQuickRead(Path.Combine(dir.FullName, "stubs", "WebReference", "store", file));
            // App.DriveDefinitionsList is process-wide; after these two calls the sample is the
            // only definition in it.
            App.DriveDefinitionsList.Clear();
            App.DriveDefinitionsList.Add(sample);
            return sample;
        }

        private static DriveDetails SampleDrive(int ratingCode)
        {
            var sample = LoadSample();
            var drive = new DriveDetails
            {
                DriveDefinition = sample.Definition,
                DriveTypeName = sample.DriveId,
                DriveFirmwareVersion = sample.FirmwareVersion,
                DriveRatingCode = ratingCode,
                DriveName = "PUMP 3",
            };
            return new DDF_functions().GetParameterGroupsFromDDF(drive);
        }

        [Fact]
        public void ParameterSetSurvivesDriveToFileToDrive()
        {
            var drive = SampleDrive(0x2302);
            // With user defaults on, the default 77 set below is written to the file and read back
            // as well.
            drive.HasUserDefaultValues = true;
            Find(drive, 1, 3).SetInternalCurrent(0, 123);
            Find(drive, 1, 3).SetInternalDefault(0, 77);
            // A negative value checks that signed values survive the round trip.
            Find(drive, 2, 1).SetInternalCurrent(0, -250);
            ((ListParameter)Find(drive, 1, 5)).SetDisplayCurrent("Coast to stop");
            var serial = (CompositeParameter)Find(drive, 5, 3);
            ((ListParameter)serial.SubParams[1]).SetDisplayCurrent("Even parity, 1 stop bit");

            // The file is the compressed byte array, and its decompressed form is what GetFileType
            // classifies.
            var file = ParameterSetFileMethods.CompressParameterListToByteArray(drive, false);
            Assert.Equal(Optitools_fileType.P_Parameters, ParameterSetFileMethods.GetFileType(ParameterSetFileMethods.DeCompressByteArray(file)));

            var copy = new Parameter_Helper().GetDriveFromBytes(file);
            Assert.NotNull(copy);
            Assert.Equal(0x2302, copy.DriveRatingCode);
            // DriveType was never set on the saved drive, yet the copy comes back as a P drive.
            Assert.Equal(DriveTypeEnum.Pdrive, copy.DriveType);
            Assert.Equal("PUMP 3", copy.DriveName);
            Assert.Equal(123, Find(copy, 1, 3).GetInternalCurrent(0));
            Assert.Equal(77, Find(copy, 1, 3).GetInternalDefault(0));
            Assert.Equal(-250, Find(copy, 2, 1).GetInternalCurrent(0));
            Assert.Equal("Coast to stop", Find(copy, 1, 5).DisplayValue_current);
            Assert.Equal("Even parity, 1 stop bit", ((CompositeParameter)Find(copy, 5, 3)).SubParams[1].DisplayValue_current);
            // Sub-parameter 0 was not changed and comes back as 115200.
            Assert.Equal("115200", ((CompositeParameter)Find(copy, 5, 3)).SubParams[0].DisplayValue_current);
        }

        [Theory]
        [InlineData("E3-230V_01_V0310.ddfs", DriveTypeEnum.Edrive, 0x2203)]
        [InlineData("P2-400V_01_V0240.ddfs", DriveTypeEnum.Pdrive, 0x2302)]
        public void SetThroughTheStickImageComesBackAsTheSameDrive(string file, DriveTypeEnum type, int ratingCode)
        {
            var sample = LoadSample(file);
            var drive = new DDF_functions().GetParameterGroupsFromDDF(new DriveDetails
            {
                DriveDefinition = sample.Definition, DriveType = type, DriveTypeName = sample.DriveId,
                DriveTypeNumber = sample.DriveTypeCode, DriveFirmwareVersion = sample.FirmwareVersion,
                DriveRatingCode = ratingCode, IsKw = true, DriveName = "FAN 2", HasUserDefaultValues = true
            });
            Find(drive, 1, 3).SetInternalCurrent(0, 200);

            // GetValuesToWrite gives the parameter values and user defaults as words. DriveFromSet
            // reads them back as int lists, with the drive type given.
            var image = CopystickTransferArrayFromParamFile.GetValuesToWrite(drive);
            var read = StickStorage.DriveFromSet(type, image.ParameterValues.Select(w => (int)w).ToList(),
                image.UserDefaults.Select(w => (int)w).ToList());

            Assert.Equal(TransferStatus.Success, read.Status);
            // The type code, type name, kW flag and drive name come back from the image alone, as
            // read.Drive is rebuilt from the two lists.
            Assert.Equal(sample.DriveTypeCode, read.Drive.DriveTypeNumber);
            Assert.Equal(sample.DriveId, read.Drive.DriveTypeName);
            Assert.True(read.Drive.IsKw);
            Assert.Equal(-1, read.Drive.DefaultParameterIndex);
            Assert.Equal("FAN 2", read.Drive.DriveName);
            Assert.Equal(200, Find(read.Drive, 1, 3).GetInternalCurrent(0));
        }

        [Fact]
        public void FileOfAnotherDriveCodeIsRefused()
        {
            // The one-argument overload is used here. The file is decompressed before
            // CheckDriveCode compares it with each drive.
            var file = ParameterSetFileMethods.DeCompressByteArray(ParameterSetFileMethods.CompressParameterListToByteArray(SampleDrive(0x2301)));

            Assert.True(ParameterSetFileMethods.CheckDriveCode(file, SampleDrive(0x2301)));
            // The same file is refused against a drive built with rating code 0x3304.
            Assert.False(ParameterSetFileMethods.CheckDriveCode(file, SampleDrive(0x3304)));
            // Three bytes that are not a compressed file give null, not an exception.
            Assert.Null(ParameterSetFileMethods.DeCompressByteArray(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void LargeFileDecompressesWhole()
        {
            // Seed 1 makes the data the same on every run. Next('A', 'Q') gives only the letters A
            // to P, as its upper bound is excluded.
            var random = new Random(1);
            var plain = Enumerable.Range(0, 65536).Select(i => (byte)random.Next('A', 'Q')).ToArray();

            // All 65536 bytes must come back byte for byte after CompressByteArr and
            // DecompressByteArray.
            Assert.Equal(plain, ParameterSetFileMethods.DecompressByteArray(ParameterSetFileMethods.CompressByteArr(plain)));
        }
    }
}
