/*
 * Runs each transfer end to end against the simulated drives behind the stick. ConnectTo updates
 * the definitions and reads the drive, then data goes from the drive to a phone file and back. The
 * tests check the simulated drive's own values to see what arrived. The constructor answers every
 * prompt and alert the page raises, and Dispose removes those answers. _stick.Locked is cleared
 * before every write to the drive.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using DroidHost;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Screens;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// Transfer_Data's jobs through its transfer classes, between the phone's storage and the simulated P drive
    /// (address 2) behind the workshop's stick: parameter sets and PLC programs to the phone and back.
    /// </summary>
    [Collection("Phone")]
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// _stick and _simDrive are the simulated stick and drive, read and changed directly to set
        /// up each test and check what the transfers did.
        /// </summary>
        private readonly OptiStickSmart _stick;
        private readonly SimDrive _simDrive;
        /// <summary>
        /// The page handed to the transfer calls. Its prompts and alerts go out through
        /// MessagingCenter, where the constructor's subscriptions answer them.
        /// </summary>
        private readonly ContentPage _page = new ContentPage { IsPlatformEnabled = true };
        private readonly PLC_helper _plcHelper = new PLC_helper();
        private readonly PhoneFixture _phone;

        public TransferTests(PhoneFixture phone)
        {
            _phone = phone;
            phone.Fresh();
            // The user: names a file when asked, and agrees to each message.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (page, args) => args.SetResult("pump"));
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) => args.SetResult(true));
            _stick = World.Stick;
            // The P drive is the one simulated drive that is not an E drive; Single fails the test
            // if there is not exactly one.
            _simDrive = _stick.Drives.Single(d => !d.IsEDrive);
        }

        public void Dispose()
        {
            // MessagingCenter is process-wide, so the answers are removed before the next test in
            // the collection runs.
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt");
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
        }

        /// <summary>Definitions downloaded, the stick found and connected, and the drive at that address read as
        /// the drive selection page reads it.</summary>
        private async Task<DriveDetails> ConnectTo(int address)
        {
            Assert.True(await new DDFUpdateHelper().UpdateAndReloadDDFs());
            // Awaiting App.GetDdFs makes sure the definitions are loaded before the drive is read.
            await App.GetDdFs;
            await _phone.ConnectStick();
            return await new SearchForDriveHelper().GetDriveDetails(address);
        }

        /// <summary>A PLC program whose bytes differ from block to block; the last eight hold the lock flag and checksum.</summary>
        private static byte[] Program() => Enumerable.Range(0, 2048).Select(i => i < 2040 ? (byte)(i * 7 + i / 16) : (byte)0).ToArray();

        [Fact]
        public async Task ParameterSetSavedToAFileIsSentBackAfterAValueChangedOnTheDrive()
        {
            var drive = await ConnectTo(2);
            var (read, isRead) = await new TransferData_getFromDrive(drive).SaveParameter(_page);
            Assert.True(isRead);
            // SaveFile asks for a name, and the prompt's answer "pump" replaces drive.FileName, as
            // the next assert shows.
            string file = await new fileHelper().SaveFile(drive.FileName,
                ParameterSetFileMethods.CompressParameterListToByteArray(read, false), _page, FileTypeEnum.Parameter);
            Assert.Equal("pump" + Cmn_Resource.fileEx_Parameter, file);

            var decel = _simDrive.Parameters.Single(p => p.Group == 1 && p.Number == 4);
            int saved = decel.Values[0];
            // The value is changed on the simulated drive itself, so only sending the file back
            // can restore it.
            decel.Values[0] = saved + 17;
            _stick.Locked = false;

            Assert.True(await new TransferData_setToDrive(drive).UploadParameter(file, _page, false));
            Assert.Equal(saved, decel.Values[0]);
        }

        [Fact]
        public async Task ParameterFileOfAnotherDriveIsRefused()
        {
            // The file is read from the drive at address 1 and then sent to the P drive at address
            // 2.
            var eDrive = await ConnectTo(1);
            var (read, _) = await new TransferData_getFromDrive(eDrive).SaveParameter(_page);
            string file = await new fileHelper().SaveFile(eDrive.FileName,
                ParameterSetFileMethods.CompressParameterListToByteArray(read, false), _page, FileTypeEnum.Parameter);
            var pDrive = await new SearchForDriveHelper().GetDriveDetails(2);
            var before = _simDrive.Parameters.Select(p => p.Values[0]).ToArray();
            _stick.Locked = false;

            Assert.False(await new TransferData_setToDrive(pDrive).UploadParameter(file, _page, false));
            // Every first value on the P drive is unchanged, so nothing was written before the
            // refusal.
            Assert.Equal(before, _simDrive.Parameters.Select(p => p.Values[0]));
        }

        [Fact]
        public async Task FactoryDefaultsChosenOnTheTransferPageResetTheConnectedDrive()
        {
            var drive = await ConnectTo(2);
            var decel = _simDrive.Parameters.Single(p => p.Group == 1 && p.Number == 4);
            // Sets the value 17 above the default; the reset must bring it back to Default.
            decel.Values[0] = decel.Default + 17;
            _stick.Locked = false;

            await new Parameter_Helper().SetDriveToDefault(drive, _page, false);
            Assert.Equal(decel.Default, decel.Values[0]);
        }

        [Fact]
        public async Task PlcProgramReadToAFileIsSentBackAndErased()
        {
            // The program is placed on the drive before the read, so the drive details report it
            // as present.
            _simDrive.PlcProgram = Program();
            var drive = await ConnectTo(2);
            Assert.True(drive.HasPLCProgram);

            var plc = await new TransferData_getFromDrive(drive).SavePLC(CancellationToken.None);
            Assert.NotNull(plc);
            string file = await new fileHelper().SaveFile(drive.FileName + "_PLC",
                _plcHelper.CompressPLCToBytes(drive, plc.PLCProgramBytes.ToList()), _page, FileTypeEnum.PLC);
            Assert.Equal("pump" + Cmn_Resource.fileEx_PLC, file);

            _simDrive.PlcProgram = null;
            _stick.Locked = false;
            Assert.True(await new TransferData_setToDrive(drive).UploadPLC(file, CancellationToken.None));
            // Only the first 2040 bytes are compared; the last eight are left out.
            Assert.Equal(Program().Take(2040), _simDrive.PlcProgram.Take(2040));

            Assert.True(await _plcHelper.ErasePLCProgram(drive.Address));
            // After the erase, the presence check finds no PLC code.
            Assert.False((await _plcHelper.IsPLCProgramPresent(drive.Address, drive.DriveType)).HasPLCCode);
        }

        [Fact]
        public async Task PlcFileForNewerFirmwareOrWhoseLicenceHasExpiredIsRefused()
        {
            var drive = await ConnectTo(2);
            // Made for firmware 9.00 (hundredths, as the file keeps it); the drive runs 2.40.
            _plcHelper.WritePLCToFile(drive.DriveTypeName, Program().ToList(), "newer", 900);
            // A licensed copy for the drive's own type and firmware, in hundredths, whose licence
            // the test expects to have expired.
            _plcHelper.EncryptionPlcProgram(Program(), "00000000000", drive.DriveTypeName, (int)(drive.DriveFirmwareVersion * 100), 0,
                                            "01/01/2020", 0, out byte[] licensed);
            string file = "licensed" + Cmn_Resource.fileEx_PLC;
            new fileHelper().writeBytes(file, ParameterSetFileMethods.CompressByteArr(licensed));
            _stick.Locked = false;
            var toDrive = new TransferData_setToDrive(drive);

            Assert.False(await toDrive.UploadPLC("newer" + Cmn_Resource.fileEx_PLC, CancellationToken.None));
            Assert.False(await toDrive.UploadPLC(file, CancellationToken.None));
            // The refused file is marked invalid, so a second try is refused too.
            Assert.False(await toDrive.UploadPLC(file, CancellationToken.None));
            // OpenPLCFile reads back the invalid mark that the refusal left on the file.
            Assert.Equal(1, _plcHelper.OpenPLCFile(file).InvalidLicense);
            // Neither refused file reached the drive.
            Assert.Null(_simDrive.PlcProgram);
        }
    }
}
