/*
 * Declares shared Bluetooth types: device properties, delegates for lost and discovered
 * connections, received messages and progress, a storage contract for parameter sets, PLC data and
 * a name, and structs that bundle parameter values for transfer.
 */
using WelriVik.Helpers;
using WelriVik.optibus;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVik.Communications
{
    public struct BleDeviceProperties
    {
        internal string Name;
        internal byte BrandCode;
        internal byte CS;
        internal bool GoodData;
        internal bool IsSecurePairingEnabled;
    }

    public delegate void ConnectionLostEvent(object sender, EventArgs e);

    public delegate void DiscoveredConnectionEvent(object sender, DiscoveredConnectionEventArgs e);

    public delegate void DriveConnectionLostEvent(object sender, EventArgs e);

    /// <summary>
    /// Reads of E, P, V and PLC data all yield a ParameterSetReadResult, while every write returns
    /// only a success flag, and PLC data goes in as raw bytes.
    /// </summary>
    public interface IConnectionStorage
    {
        Task<ParameterSetReadResult> ReadParameterSet_E();
        Task<ParameterSetReadResult> ReadParameterSet_P();
        Task<ParameterSetReadResult> ReadParameterSet_V();
        Task<bool> WriteParameterSet_E(DriveDetails DriveToWrite);
        Task<bool> WriteParameterSet_P(DriveDetails DriveToWrite);
        Task<bool> WriteParameterSet_V(DriveDetails DriveToWrite);
        Task<ParameterSetReadResult> ReadPLC();
        Task<bool> WritePLC(byte[] PLCToWrite);
        Task<string> ReadName();
        Task<bool> WriteName(string NameToWrite);
    }

    public delegate void MessageReceivedEvent(OptiBusMessage messageReceived, EventArgs e);

    public delegate void OptibusMessageProgressEvents(int currentValue, int total);

    internal struct TransferValues
    {
        public List<int> Group0;
        public List<int> ParameterValues;
        public List<int> UserDefaults;
    }

    /// <summary>
    /// The write form carries the target DriveDetails and ushort arrays, where TransferValues holds
    /// int lists.
    /// </summary>
    internal struct TransferValuesToWrite
    {
        public DriveDetails Drive;
        public ushort[] ParameterValues;
        public ushort[] UserDefaults;
        public int ArrayLength;
        public int EndIndex;
    }
}
