using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WelriVik.Downloads;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Screens;

namespace WelriVik
{
    /// <summary>
    /// A parameter file: the drive it was taken from and the values of its parameters. It is
    /// stored as XML, compressed (ParameterSetFileMethods).
    /// </summary>
    [XmlRoot("ParamProgram")]
    public class ParamProgram
    {
        public DriveParameterSet driveParameterSet { get; set; }
    }

    public class DriveParameterSet
    {
        /// <summary>The drive id of the definition (DdfQuickRead.DriveId).</summary>
        public string DriveType { get; set; }
        /// <summary>The drive firmware version.</summary>
        public decimal DriveVersion { get; set; }
        /// <summary>The version of the definition file the values were taken with.</summary>
        public int DriveFileVersion { get; set; }
        public int DriveRatingCode { get; set; }
        public int DriveTypeNumber { get; set; }
        public int DefaultParameterIndex { get; set; }
        public bool IsBleBuiltIn { get; set; }
        public bool IsKw { get; set; }
        public string DriveName { get; set; }
        public bool HasUserDefaultValues { get; set; }
        [XmlArrayItem("Parameter")]
        public List<ParameterSetEntry> Parameters { get; set; } = new List<ParameterSetEntry>();
    }

    /// <summary>
    /// The values of one parameter, one per sub-index.
    /// </summary>
    public class ParameterSetEntry
    {
        [XmlAttribute] public int Group { get; set; }
        [XmlAttribute] public int Number { get; set; }
        [XmlElement("Value")] public int[] Values { get; set; }
        [XmlElement("UserDefault")] public int[] UserDefaults { get; set; }
    }

    /// <summary>
    /// Parameter files (and PLC files, which share the compression): a drive's values to file
    /// bytes and back, the file's kind, and whether a file suits a drive.
    /// </summary>
    public static class ParameterSetFileMethods
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ParamProgram));

        /// <summary>
        /// The values of the drive's writable groups as file bytes. With useDefaultValues the DDF
        /// defaults are written instead of the current values, for a drive made up in the app
        /// that has no values of its own. User defaults go in when the drive holds them.
        /// </summary>
        public static byte[] CompressParameterListToByteArray(DriveDetails drive, bool useDefaultValues = false)
        {
            var set = new DriveParameterSet
            {
                DriveType = drive.DriveTypeName,
                DriveVersion = drive.DriveFirmwareVersion,
                DriveFileVersion = drive.DriveDefinition?.fileVersion ?? 0,
                DriveRatingCode = drive.DriveRatingCode,
                DriveTypeNumber = drive.DriveTypeNumber,
                DefaultParameterIndex = drive.DefaultParameterIndex,
                IsBleBuiltIn = drive.DriveDefinition?.isBluetoothBuiltIn ?? false,
                IsKw = drive.IsKw,
                DriveName = drive.DriveName,
                HasUserDefaultValues = drive.HasUserDefaultValues,
            };
            foreach (var group in (drive.GroupParameters ?? new List<ParameterGroup>()).Where(g => !g.isReadOnlyGroup))
            {
                foreach (var p in group.driveParams)
                {
                    var count = Math.Max(1, p.SubParametersCount);
                    set.Parameters.Add(new ParameterSetEntry
                    {
                        Group = group.groupNumber,
                        Number = p.ParameterNumber,
                        Values = Enumerable.Range(0, count).Select(i => useDefaultValues ? p.GetInternalDefault_DDF(i) : p.GetInternalCurrent(i)).ToArray(),
                        UserDefaults = drive.HasUserDefaultValues ? Enumerable.Range(0, count).Select(p.GetInternalDefault).ToArray() : null,
                    });
                }
            }
            using (var xml = new MemoryStream())
            {
                Serializer.Serialize(xml, new ParamProgram { driveParameterSet = set });
                return CompressByteArr(xml.ToArray());
            }
        }

        /// <summary>
        /// Reads parameter file bytes; null when they are not a parameter file.
        /// </summary>
        public static ParamProgram DeCompressByteArray(byte[] compressed)
        {
            var xml = DecompressByteArray(compressed);
            if (xml == null)
            {
                return null;
            }
            try
            {
                using (var stream = new MemoryStream(xml))
                {
                    var program = Serializer.Deserialize(stream) as ParamProgram;
                    return program?.driveParameterSet != null ? program : null;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public static byte[] CompressByteArr(byte[] plain)
        {
            return CompressionUtils.Compress(plain);
        }

        /// <summary>
        /// The plain bytes of a file; null when they are not compressed data.
        /// </summary>
        public static byte[] DecompressByteArray(byte[] compressed)
        {
            return CompressionUtils.Decompress(compressed);
        }

        /// <summary>
        /// True when the file was taken from a drive of the same type and rating (drive code) as
        /// the given drive.
        /// </summary>
        public static bool CheckDriveCode(ParamProgram file, DriveDetails drive)
        {
            var set = file?.driveParameterSet;
            return set != null && drive != null
                   && set.DriveType == (drive.DriveDefinition?.driveID ?? drive.DriveTypeName)
                   && set.DriveRatingCode == drive.DriveRatingCode;
        }

        /// <summary>
        /// The kind of drive a parameter file is for, from the loaded definitions; Other when the
        /// bytes were no parameter file, driveCodeOutOfRange when no definition knows its drive.
        /// </summary>
        public static Optitools_fileType GetFileType(ParamProgram file)
        {
            if (file?.driveParameterSet == null)
            {
                return Optitools_fileType.Other;
            }
            int driveTypeCode = DriveTypeCode.GetDriveCode(file);
            if (driveTypeCode < 0)
            {
                return Optitools_fileType.driveCodeOutOfRange;
            }
            switch (new Parameter_Helper().GetDriveTypeEnum(driveTypeCode))
            {
                case DriveTypeEnum.Edrive:
                    return Optitools_fileType.E_Parameters;
                case DriveTypeEnum.Pdrive:
                    return Optitools_fileType.P_Parameters;
                case DriveTypeEnum.Vdrive:
                    return Optitools_fileType.V_Parameters;
                default:
                    return Optitools_fileType.Other;
            }
        }
    }
}
