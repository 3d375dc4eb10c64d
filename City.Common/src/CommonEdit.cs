/*
 * Static wrappers that cast native handles passed as nints to typed pointers, call one Module1
 * routine and mostly turn its integer result into a bool. The two static fields, mode and
 * pNetHandle, are read by NetEndAttributeData and NetEndToleranceData, which each skip their
 * second native call while pNetHandle is zero. For batch writing, the value returned by
 * BeginBatchWriteDatas is the one AppendReg, AppendAtt and EndBatchWriteDatas take, each narrowing
 * it to int before the native call.
 */
namespace City.Common;

public class CommonEdit
{
	/// <summary>
	/// Narrowed to sbyte when handed to dkz, so only its low 8 bits reach the native side.
	/// </summary>
	private static int mode;

	/// <summary>
	/// Native network-class address; zero means the dkz follow-up call is skipped.
	/// </summary>
	private static nint pNetHandle;

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool NetEndAttributeData()
	{
		bool result;
		// Any positive result counts as success; zero or a negative value gives false.
		if (Module1.dky(0) > 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		// dkz runs whether or not dky succeeded, and its outcome has no effect on the returned
		// value.
		if (pNetHandle != 0)
		{
			Module1.dkz((CGeomNetCls*)pNetHandle, (sbyte)mode);
		}
		return result;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool NetEndToleranceData()
	{
		bool result;
		// Same pattern as NetEndAttributeData, with dkw deciding the result.
		if (Module1.dkw(0) > 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		if (pNetHandle != 0)
		{
			Module1.dkz((CGeomNetCls*)pNetHandle, (sbyte)mode);
		}
		return result;
	}

	/// <summary>
	/// handleSFCls is a native feature-class address passed as an nint; the result is the
	/// network pointer as an nint.
	/// </summary>
	public unsafe static nint GetNetPtr(nint handleSFCls)
	{
		return (nint)Module1.dkv((CSFeatureCls*)handleSFCls);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool UpdateCharacters(nint handleCls, long nObjID, nint handleRecord, meUpdateCharacter UpdateCharacter)
	{
		bool result;
		// A zero class or record handle returns false without a native call; this overload does
		// not check the object id.
		if (handleCls != 0 && handleRecord != 0)
		{
			if (Module1.EHUpdateCharacters((CSFeatureCls*)handleCls, nObjID, (CRecord*)handleRecord, (uint)UpdateCharacter) == 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}

			return result;
		}

		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool UpdateCharacters(nint handleCls, long nObjID, meUpdateCharacter UpdateCharacter)
	{
		bool result;
		// Unlike the record overload, this one also rejects object ids below 1, so 0 or -5 return
		// false.
		if (handleCls != 0 && nObjID >= 1)
		{
			if (Module1.EHUpdateCharacters((CSFeatureCls*)handleCls, nObjID, (uint)UpdateCharacter) == 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}

			return result;
		}

		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool UpdateCharacters(nint handleNetCls)
	{
		bool result;
		if (handleNetCls != 0)
		{
			// The network overload always passes 1 as the second argument.
			if (Module1.EHUpdateCharacters((CGeomNetCls*)handleNetCls, 1) == 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}

			return result;
		}

		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool NetPushTopoInfoByGUIDToFCls(nint pGeoNet)
	{
		return Module1.dkm(pGeoNet) > 0;
	}

	public unsafe static string GetFlagFieldName()
	{
		return new string(Module1.dku());
	}

	public static long BeginBatchWriteDatas(nint clsHandle)
	{
		// Uses an interval of 1000 when none is given.
		return BeginBatchWriteDatas(clsHandle, 1000);
	}

	public unsafe static long BeginBatchWriteDatas(nint clsHandle, short intervalBatchNum)
	{
		return Module1.dkt((CObjectSpace*)clsHandle, intervalBatchNum);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool EndBatchWriteDatas(long batHandle)
	{
		// Only the low 32 bits of batHandle are used; any nonzero native result means true.
		return Module1.dks((int)batHandle) != 0;
	}

	/// <summary>
	/// The batch handle is cast to int as well; the other handles are native addresses passed as
	/// nints.
	/// </summary>
	public unsafe static long AppendReg(long batHandle, nint geoHandle, nint rcdHandle, nint infoHandle)
	{
		return Module1.dkp((int)batHandle, (CGeomBase*)geoHandle, (CRecord*)rcdHandle, (PATTERN_INFOstruct*)infoHandle);
	}

	public unsafe static long AppendAtt(long batHandle, nint rcdHandle)
	{
		return Module1.dkn((int)batHandle, (CRecord*)rcdHandle);
	}
}
