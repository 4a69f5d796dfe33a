using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WelriVik.CopyStick;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;

namespace WelriVik.Communications
{
    /// <summary>
    /// The stick's storage (IConnectionStorage) over any link: both sticks keep E, P and V
    /// parameter sets, a PLC program and a name, read and written with the same stick commands.
    /// </summary>
    internal class StickStorage
    {
        /// <summary>Blocks of eight words in a stored set: E drives 16, P and V drives 40.</summary>
        private const int EBlocks = 16, PBlocks = 40, UserDefaultOffset = 100, PlcBlocks = 128;
        /// <summary>The stick's reply to a read past the end of a stored set.</summary>
        private const int EndOfMap = 20;

        private readonly Connection _connection;
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();

        internal StickStorage(Connection connection)
        {
            _connection = connection;
        }


        private OptiBusMessage ReadSetMessage(DriveTypeEnum type, int index)
        {
            switch (type)
            {
                case DriveTypeEnum.Edrive: return _builder.ParameterSetRead_E_Optistick(index);
                case DriveTypeEnum.Pdrive: return _builder.ParameterSetRead_P_Optistick(index);
                default: return _builder.ParameterSetRead_V_Optistick(index);
            }
        }

        private OptiBusMessage WriteSetMessage(DriveTypeEnum type, int index, byte[] data)
        {
            switch (type)
            {
                case DriveTypeEnum.Edrive: return _builder.ParameterSetWrite_E_Optistick(index, data);
                case DriveTypeEnum.Pdrive: return _builder.ParameterSetWrite_P_Optistick(index, data);
                default: return _builder.ParameterSetWrite_V_Optistick(index, data);
            }
        }

        /// <summary>
        /// Reads the words of blocks first .. first+count-1 with one progress run. Null words with
        /// NoData when the stick holds no such set, FailureCommunications when a reply is missing.
        /// </summary>
        private async Task<(List<int> words, TransferStatus status)> ReadBlocks(Func<int, OptiBusMessage> request, int first, int count, int progressOffset, int progressTotal)
        {
            var messages = Enumerable.Range(first, count).Select(request).ToList();
            var replies = await _connection.SendAndReceiveMessageList(messages, true, true, default, progressOffset, progressTotal);
            if (replies.LastOrDefault() is OptiBusErrorMessageReply error)
            {
                return (null, error.ErrorCode == EndOfMap ? TransferStatus.NoData : TransferStatus.FailureCommunications);
            }

            if (replies.Count != count || replies.Any(r => !(r is OptiBusParameterBulkReadMessageReply)))
            {
                return (null, TransferStatus.FailureCommunications);
            }

            return (replies.Cast<OptiBusParameterBulkReadMessageReply>().SelectMany(r => r.GetAllParameterValues).ToList(), TransferStatus.Success);
        }

        /// <summary>
        /// Reads a stored set (values, then user defaults at index 100) and rebuilds the drive it
        /// came from: the header words name the drive type, rating, firmware, units and default
        /// index; values sit at 10 + the bulk index; the name is packed two characters a word.
        /// </summary>
        internal async Task<ParameterSetReadResult> ReadParameterSet(DriveTypeEnum type)
        {
            int blocks = type == DriveTypeEnum.Edrive ? EBlocks : PBlocks;
            var (values, status) = await ReadBlocks(i => ReadSetMessage(type, i), 0, blocks, 0, blocks * 2);
            if (values == null)
            {
                return new ParameterSetReadResult { Status = status };
            }

            var (defaults, _) = await ReadBlocks(i => ReadSetMessage(type, i), UserDefaultOffset, blocks, blocks, blocks * 2);
            return DriveFromSet(type, values, defaults);
        }

        /// <summary>
        /// The drive a stored set came from, out of the set's words and its user defaults (null
        /// when it has none): the same words the stick's NFC tag holds for the set.
        /// </summary>
        internal static ParameterSetReadResult DriveFromSet(DriveTypeEnum type, List<int> values, List<int> defaults)
        {
            bool isEDrive = type == DriveTypeEnum.Edrive;
            int typeCode = isEDrive ? DriveCode.GetCorrectDriveCode(values[0], values[9]) : values[2];
            decimal firmware = values[3] / 100m;
            int rating = values[1];
            // The index's low byte: 0xFF is no index (-1).
            int defaultIndex = (sbyte)(isEDrive ? values[7] >> 8 : values[7] & 0xFF);
            bool isKw = isEDrive ? (values[7] & 0xFF) == 0 : (values[7] & 0x100) == 0;
            string typeName = DriveTypeCode.GetDriveType(typeCode, firmware, rating, null, defaultIndex);
            var definition = new Parameter_Helper().GetDriveDefinition(typeName, firmware, rating, null, defaultIndex);
            if (definition == null)
            {
                return new ParameterSetReadResult { Status = TransferStatus.DriveNotSupported };
            }

            var name = new StringBuilder();
            for (int i = isEDrive ? 101 : 290; i <= (isEDrive ? 116 : 305); i++)
            {
                foreach (var c in new[] { (char)(values[i] >> 8), (char)(values[i] & 0xFF) })
                {
                    if (c != '\0') name.Append(c);
                }
            }

            var drive = new DriveDetails
            {
                DriveType = type,
                DriveTypeNumber = typeCode,
                DriveTypeName = typeName,
                DriveRatingCode = rating,
                DriveFirmwareVersion = firmware,
                IsKw = isKw,
                DefaultParameterIndex = defaultIndex,
                DriveName = name.ToString(),
                DriveDefinition = definition,
                SupportsBulkTransfer = definition.paramSet[0].supportsBulkTransfer,
                HasUserDefaultValues = defaults != null,
                IsOnline = false
            };
            drive.GroupParameters = definition.paramSet[0].groups.Select(g => new ParameterGroup(g, drive)).ToList();
            foreach (var p in drive.GroupParameters.Where(g => !g.isReadOnlyGroup).SelectMany(g => g.driveParams))
            {
                int slot = 10 + p.BulkTransferIndex;
                if (!drive.SupportsBulkTransfer || slot >= values.Count) continue;
                p.SetInternalCurrent(0, values[slot]);
                if (defaults != null) p.SetInternalDefault(0, defaults[slot]);
            }

            return new ParameterSetReadResult { Drive = drive, Status = TransferStatus.Success };
        }

        /// <summary>
        /// Writes the drive's stick image block by block, then its user defaults at index 100. A
        /// locked stick refuses the first block.
        /// </summary>
        internal async Task<bool> WriteParameterSet(DriveDetails drive, DriveTypeEnum type)
        {
            var image = CopystickTransferArrayFromParamFile.GetValuesToWrite(drive);
            int blocks = image.EndIndex + 1;
            var messages = Blocks(image.ParameterValues).Select((data, i) => WriteSetMessage(type, i, data)).ToList();
            if (image.UserDefaults != null)
            {
                messages.AddRange(Blocks(image.UserDefaults).Select((data, i) => WriteSetMessage(type, UserDefaultOffset + i, data)));
            }

            var replies = await _connection.SendAndReceiveMessageList(messages);
            return replies.Count == messages.Count && replies.All(r => r is OptiBusParameterBulkWriteMessageReply);
        }

        /// <summary>Eight words a block, each as four ASCII hex digits.</summary>
        private static IEnumerable<byte[]> Blocks(ushort[] words)
        {
            for (int i = 0; i < words.Length; i += 8)
            {
                yield return Encoding.ASCII.GetBytes(string.Concat(words.Skip(i).Take(8).Select(w => w.ToString("X4"))));
            }
        }

        /// <summary>The stored PLC program, block by block until the stick reports the end.</summary>
        public async Task<ParameterSetReadResult> ReadPLC()
        {
            var program = new List<byte>();
            for (int index = 0; index < PlcBlocks; index++)
            {
                var reply = await _connection.SendAndReceiveMessage(_builder.PLCRead_P_Optistick(index), 1000);
                if (reply is OptiBusParameterBulkReadMessageReply block)
                {
                    program.AddRange(block.GetPlcValues());
                    continue;
                }

                bool end = reply is OptiBusErrorMessageReply error && error.ErrorCode == EndOfMap;
                if (!end)
                {
                    return new ParameterSetReadResult { Status = TransferStatus.FailureCommunications };
                }

                break;
            }

            return program.Count == 0
                ? new ParameterSetReadResult { Status = TransferStatus.NoData }
                : new ParameterSetReadResult { PlcBytes = program.ToArray(), Status = TransferStatus.Success };
        }

        public async Task<bool> WritePLC(byte[] PLCToWrite)
        {
            var messages = new List<OptiBusMessage>();
            for (int i = 0; i * 16 < PLCToWrite.Length; i++)
            {
                var block = PLCToWrite.Skip(i * 16).Take(16).Concat(new byte[16]).Take(16).ToArray();
                messages.Add(_builder.PLCWrite_P_Optistick(i, Encoding.ASCII.GetBytes(string.Concat(block.Select(b => b.ToString("X2"))))));
            }

            var replies = await _connection.SendAndReceiveMessageList(messages);
            return replies.Count == messages.Count && replies.All(r => r is OptiBusParameterBulkWriteMessageReply);
        }

        public async Task<string> ReadName()
        {
            var reply = await _connection.SendAndReceiveMessage(_builder.BluetoothName_Optistick(0), 1000) as OptiStick_BluetoothNameMessageReply;
            return reply?.getName().TrimEnd();
        }

        /// <summary>The stick takes the new name at its next restart.</summary>
        public async Task<bool> WriteName(string NameToWrite)
        {
            var reply = await _connection.SendAndReceiveMessage(_builder.BluetoothName_Optistick(1, NameToWrite), 1000) as OptiStick_BluetoothNameMessageReply;
            return reply != null && reply.getName().TrimEnd() == NameToWrite.TrimEnd();
        }

    }
}
