namespace WelriVik.CopyStick
{
    // The data sets a copy stick stores, one type each; pages name a set by its type (see
    // CopyStick_MainCS.EraseOptistickData).

    /// <summary>The E drive parameter set.</summary>
    public sealed class CopyStickEDriveDataSet
    {
    }

    /// <summary>The P drive parameter set.</summary>
    public sealed class CopyStickPDriveDataSet
    {
    }

    /// <summary>The V drive parameter set.</summary>
    public sealed class CopyStickVDriveDataSet
    {
    }

    /// <summary>The PLC program of a P or V drive.</summary>
    public sealed class CopyStickPvDrivePLC
    {
    }
}
