/*
 * Specialises the parameter-set record for P-drives: the base constructor parses the bytes first,
 * then this sets the type enum, a branded title, icons and the type name.
 */
using System;

namespace WelriVik.Ndef
        {
    /// <summary>
    /// dSES parameter data for P-drives
    /// </summary>
    public class Ndef_Param_PdriveDetails : Ndef_ParamSetDetails
        {
        public const string nDefTypeName = "drive-support-studio.com:DSStk_DtP";
        const Int16 FormatVersion = 2;

        public Ndef_Param_PdriveDetails(byte[] data, int DataSize) : base(data, DataSize)
            {
            nDefEnumerateType = Screens.nDefTypeEnum.Param_Pdrive;
            Title = string.Format(Globalisation.Resource.OptiStick_FileType_P_Param, Globalisation.BrandingStrings.P_DriveName);
            IconSource_1 = "Composite_Setting.png";
            IconSource_3 = "Composite_GenDrive.png";

            // Stores the constant type name string on the record.
            NdefTypeInfo = nDefTypeName;
            }
        }
    }
