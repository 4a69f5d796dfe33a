/*
 * Declares platform hooks for preventing the screen lock and for device details: the model, NFC
 * graphics data and general device info.
 */
using WelriVik.Globalisation;
using OptiToolsResources.Globalisation;
using Plugin.DeviceInfo.Abstractions;

namespace WelriVik
{
	public interface ILockPreventHelper
	{
		bool PreventLock(bool PreventLock);
	}

	public interface IDeviceHelper
	{
		HardwareVersion GetModelEnum();

		DeviceHelper_NFC GetNFC_GraphicsData();

		IDeviceInfo GetDeviceInfo();

	}

	/// <summary>
	/// Members take implicit values in declaration order, so inserting one shifts the number of
	/// every member after it; iPhone_New is last.
	/// </summary>
	public enum HardwareVersion
	{
		Android_Generic,
		iPhone_notSupported,
		iPhone5,
		iPhone5_C,
		iPhone5_S,
		iPhone6,
		iPhone6_Plus,
		iPhone6_S,
		iPhone6_SPlus,
		iPhone_SE,
		iPhone7,
		iPhone7_Plus,
		iPhone8,
		iPhone8_Plus,
		iPhoneX,
		iPhoneXS,
		iPhoneXSMax,
		iPhoneXR,
		iPhone11,
		iPhone11Pro,
		iPhone11ProMax,
		iPhone_New,
	}
}
