/*
 * Runs the Bluetooth link end to end against a simulated radio. Each test gets a fresh phone and a
 * cleared Radio holding one stick with one simulated P drive, built from the inline definition.
 * Discover runs a real BLEDeviceDiscovery until the first connection is reported, and Connected
 * then connects it and installs it as App.CommsConnection. The tests send OptiBus frames from the
 * builder through SendAndReceiveMessage, then change the stick's lock state, link or PIN and check
 * what the connection reports. Radio and App.CommsConnection are static, so the "Phone" collection
 * keeps these tests from running in parallel with the other phone tests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Devices;
using Plugin.BLE.Abstractions.Exceptions;
using WelriVik.Communications;
using WelriVik.optibus;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The Bluetooth link as the pages use it: the search page's discovery, the connect page's
    /// Connect, and App.CommsConnection's exchanges, against the simulated stick and drive.
    /// </summary>
    [Collection("Phone")]
    public class ConnectionTests
    {
        // One E-less P drive: group 1 parameter 2 defaults to 50 in 0 .. 500.
        const string Ddf = @"<DriveDefinition xmlns='http://www.elrivia.co.uk/DriveDefinition.xsd' driveID='TestDrive'
            driveTypeCode='0x2105' firmwareVersion='1.20' driveCommsProtocol='P2'>
          <paramSet supportsBulkTransfer='true'><driveCode code='0x3422' />
            <groups groupNumber='1'><rangeParameter paramNumber='2' bulkTransferIndex='3' validRanges='0 .. 500' defaultValue='50' /></groups>
          </paramSet></DriveDefinition>";

        /// <summary>
        /// The simulated stick. It starts locked, which the lock tests rely on. Tests change it
        /// through Locked, Drop, ComeBack and SetPin.
        /// </summary>
        readonly OptiStickSmart stick;
        /// <summary>
        /// The drive every builder call addresses as 3, its address given to SimDrive below.
        /// </summary>
        readonly SimDrive drive;
        readonly OptiBusMessageBuilder builder = new OptiBusMessageBuilder();

        public ConnectionTests(PhoneFixture phone)
        {
            // Reset before the radio is touched, so no connection or page from an earlier test
            // carries over.
            phone.Fresh();
            // Radio is static, so without clearing it devices added by earlier tests would still
            // advertise and Discover could return one of them.
            Radio.Clear();
            stick = new OptiStickSmart("Pump room", new byte[] { 0x00, 0x1E, 0xC0, 0x11, 0x22, 0x33 }, 0x1234);
            // Drive code 0x3422 matches the driveCode in the definition, and 3 is the address the
            // builder calls use.
            drive = new SimDrive(DriveDefinitionFile.Parse(Encoding.UTF8.GetBytes(Ddf)), 3, 0x3422);
            stick.Drives.Add(drive);
            Radio.Add(stick);
        }

        /// <summary>
        /// Returns the first connection the scan reports, or throws TimeoutException after the
        /// given number of seconds. The scan is stopped on both paths.
        /// </summary>
        static async Task<Connection> Discover(int seconds = 5)
        {
            var discovery = new BLEDeviceDiscovery();
            var found = new TaskCompletionSource<Connection>();
            // TrySetResult, because the scan may report more than once and SetResult would throw
            // on the second report.
            discovery.DiscoveredConnection += (s, e) => found.TrySetResult(e.ConnectionFound);
            discovery.DiscoverDevices();
            try
            {
                return await found.Task.WaitAsync(TimeSpan.FromSeconds(seconds));
            }
            finally
            {
                // In finally so a timed-out scan does not keep running into the next test.
                await discovery.StopDiscovery();
            }
        }

        /// <summary>
        /// The cast throws if the first device found is not a Smart stick. Setting
        /// App.CommsConnection mirrors what the connect page does.
        /// </summary>
        async Task<OptistickSmart> Connected()
        {
            var stickConnection = (OptistickSmart)await Discover();
            await stickConnection.Connect();
            App.CommsConnection = stickConnection;
            return stickConnection;
        }

        [Fact]
        public async Task ScanFindsTheStickByItsAdvert()
        {
            var found = await Discover();

            // IsType checks the exact type, so a subclass of the connection would fail here.
            var smart = Assert.IsType<OptistickSmart>(found);
            Assert.Equal("Pump room", smart.Name);
        }

        [Fact]
        public async Task AnAdvertWithABadChecksumIsNotListed()
        {
            Radio.Clear();
            Radio.Add(new ForeignDevice());
            // Only the foreign device advertises, so a timeout shows its advert never produced a
            // connection.
            await Assert.ThrowsAsync<TimeoutException>(() => Discover(1));
        }

        [Fact]
        public async Task ConnectHandshakeAndReadAParameterFromTheDrive()
        {
            var link = await Connected();
            Assert.True(link.IsConnected);

            // "as" yields null for any other reply type, so NotNull also checks the reply type.
            // 0x2105 is the driveTypeCode in the definition.
            var handshake = await link.SendAndReceiveMessage(builder.IdHandshakeMessage(3, 0x40, 0x60, 0x60)) as OptiBusIdHandshakeMessageReply;
            Assert.NotNull(handshake);
            Assert.Equal(0x2105, handshake.GetDriveType);

            var read = await link.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0)) as OptiBus_Get_ParameterMessageReply;
            Assert.NotNull(read);
            // 50 is the definition's defaultValue and 500 the top of its validRanges "0 .. 500".
            Assert.Equal(50, read.ParameterValue);
            Assert.Equal(500, read.UpperLimit);
        }

        /// <summary>A stick whose radio grants no more than the smallest MTU (23 bytes, 20 of them payload).</summary>
        class SmallMtuStick : OptiStickSmart
        {
            public SmallMtuStick() : base("Pump room", new byte[] { 0x00, 0x1E, 0xC0, 0x11, 0x22, 0x33 }, 0x1234) { }
            /// <summary>
            /// 23 bytes leaves a 20-byte payload, so the 42-byte frame below needs at least three
            /// pieces.
            /// </summary>
            public override int MaxMtu => 23;
        }

        [Fact]
        public async Task AMessageLongerThanTheSmallestMtuGoesOutInPieces()
        {
            Radio.Clear();
            // Unlocked, because a locked stick answers drive writes with an error reply (see
            // ALockedStickRefusesWritesToTheDrive).
            var small = new SmallMtuStick { Locked = false };
            small.Drives.Add(drive);
            Radio.Add(small);
            var link = await Connected();

            // Set 0 with 100 at the parameter's bulk index (3): a 42-byte frame.
            var write = builder.ParameterSetWrite_P_drive(3, 0, Encoding.ASCII.GetBytes("000000000000" + "0064" + new string('0', 16)));
            Assert.NotNull(await link.SendAndReceiveMessage(write));
            var read = (OptiBus_Get_ParameterMessageReply)await link.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0));
            Assert.Equal(100, read.ParameterValue);
        }

        [Fact]
        public async Task ARequestThatFailsBeforeTheQueueRunsStillAnswersItsCaller()
        {
            // No start and no connection: the request throws in the worker.
            var queue = new MessageQueue();
            var done = new TaskCompletionSource<OptibusQueueResponse>();
            // The queue is never started and has no connection. Enqueue still accepts the request,
            // and the failure must come back through its TaskCompletionSource.
            Assert.True(queue.Enqueue(new OptibusQueueMessage(done, builder.ReadParameterValue(3, 1, 2, 0), 1000)));

            // WaitAsync fails the test if the caller is never answered.
            var response = await done.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Null(response.Msg);
            Assert.NotNull(response.Exception);
        }

        [Fact]
        public async Task TheStatusByteSetsTheSticksLockState()
        {
            var link = await Connected();
            var changes = new List<bool>();
            // The sender carries the new lock state.
            link.UpdateLocked += (s, e) => changes.Add((bool)s);

            await link.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0));
            Assert.True(link.IsLocked);

            stick.Locked = false;
            await link.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0));
            Assert.False(link.IsLocked);
            // A single entry shows the event fires only on a change. The first reply, already
            // reporting locked, raised nothing.
            Assert.Equal(new[] { false }, changes);
        }

        [Fact]
        public async Task ALockedStickRefusesWritesToTheDrive()
        {
            var link = await Connected();
            // "0064" is 100, which the read after the unlocked write expects.
            var write = await link.SendAndReceiveMessage(builder.WriteSingleParameterValue(3, 1, 2, 0, Encoding.ASCII.GetBytes("0064")));
            Assert.IsType<OptiBusErrorMessageReply>(write);

            stick.Locked = false;
            write = await link.SendAndReceiveMessage(builder.WriteSingleParameterValue(3, 1, 2, 0, Encoding.ASCII.GetBytes("0064")));
            Assert.IsType<OptiBus_Set_ParameterMessageReply>(write);
            var read = (OptiBus_Get_ParameterMessageReply)await link.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0));
            Assert.Equal(100, read.ParameterValue);
        }

        [Fact]
        public async Task ALostLinkRaisesConnectionLost()
        {
            var link = await Connected();
            var lost = new TaskCompletionSource<bool>();
            link.ConnectionLost += (s, e) => lost.TrySetResult(true);

            stick.Drop();

            Assert.True(await lost.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(link.IsConnected);
            // After the loss the exchange returns null instead of throwing.
            Assert.Null(await link.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0)));
        }

        [Fact]
        public async Task ALinkLostOnceIsNotReportedAgainWhenTheNextLinkIsLost()
        {
            var first = await Connected();
            int firstLost = 0;
            first.ConnectionLost += (s, e) => firstLost++;
            stick.Drop();
            // ComeBack lets the next discovery find the stick again.
            stick.ComeBack();

            var second = await Connected();
            var lost = new TaskCompletionSource<bool>();
            second.ConnectionLost += (s, e) => lost.TrySetResult(true);
            stick.Drop();

            Assert.True(await lost.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // The first connection's handler must have run only for its own loss, not again for
            // the second.
            Assert.Equal(1, firstLost);
        }

        [Fact]
        public async Task AStickStillLinkedIsFoundAgainAndTheNewConnectionAnswersOnce()
        {
            var first = await Connected();
            // A second Connected while the first link is still up, as a user returning to the
            // search page would do.
            var again = await Connected();

            Assert.NotSame(first, again);
            Assert.True(again.IsConnected);
            Assert.IsType<OptiBus_Get_ParameterMessageReply>(await again.SendAndReceiveMessage(builder.ReadParameterValue(3, 1, 2, 0)));
            // Each reply type must match its request, so neither connection may answer twice or
            // out of order.
            Assert.IsType<OptiBusIdHandshakeMessageReply>(await again.SendAndReceiveMessage(builder.IdHandshakeMessage(3, 0x40, 0x60, 0x60)));
        }

        [Fact]
        public async Task AChangedPinMakesTheStoredPairingStale()
        {
            var link = await Connected();
            await link.Disconnect();
            stick.SetPin("654321");

            // The stored pairing still uses the old PIN, so the connection attempt throws.
            await Assert.ThrowsAsync<DeviceConnectionException>(() => link.Connect());
            // True shows a bond was stored. Once it is removed, the next Connect pairs again with
            // the new PIN.
            Assert.True(Radio.RemoveBond(stick.Address));
            await link.Connect();
            Assert.True(link.IsConnected);
        }

        /// <summary>Another maker's device: its advert's checksum does not add up.</summary>
        sealed class ForeignDevice : BlePeripheral
        {
            public ForeignDevice() : base("Kettle", new byte[] { 1, 2, 3, 4, 5, 6 }) { }

            /// <summary>
            /// The advert carries only a complete local name.
            /// </summary>
            public override IReadOnlyList<KeyValuePair<byte, byte[]>> Advert =>
                new[] { new KeyValuePair<byte, byte[]>(AdvertCompleteLocalName, Encoding.ASCII.GetBytes("Kettle-0000")) };

            /// <summary>
            /// No GATT services.
            /// </summary>
            public override IReadOnlyList<GattService> Services => new GattService[0];
        }
    }
}
