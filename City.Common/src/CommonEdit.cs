namespace City.Common;

public class CommonEdit
{
	private static int mode;

	private static nint pNetHandle;

	/// <summary>
	/// The return value reflects dky(0) only; the later dkz call on the stored network does not
	/// change it.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool NetEndAttributeData()
	{
		bool result;
		if (Module1.dky(0) > 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		bool result2 = result;
		// dkz is skipped while no network handle is stored.
		if (pNetHandle != 0)
		{
			void* ptr = (void*)pNetHandle;
			Module1.dkz((CGeomNetCls*)ptr, (sbyte)mode);
		}
		return result2;
	}

	/// <summary>
	/// Same pattern as NetEndAttributeData, but based on dkw(0).
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool NetEndToleranceData()
	{
		bool result;
		if (Module1.dkw(0) > 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		bool result2 = result;
		if (pNetHandle != 0)
		{
			void* ptr = (void*)pNetHandle;
			Module1.dkz((CGeomNetCls*)ptr, (sbyte)mode);
		}
		return result2;
	}

	/// <summary>
	/// handleSFCls is a native feature-class address passed as an nint; the result is the
	/// network pointer as an nint.
	/// </summary>
	public unsafe static nint GetNetPtr(nint handleSFCls)
	{
		CGeomNetCls* ptr = Module1.dkv((CSFeatureCls*)handleSFCls);
		nint result = (nint)ptr;
		return result;
	}

	/// <summary>
	/// Returns false without a native call if either handle is zero.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool UpdateCharacters(nint handleCls, long nObjID, nint handleRecord, meUpdateCharacter UpdateCharacter)
	{
		bool result;
		if (handleCls != 0 && handleRecord != 0)
		{
			void* ptr = (void*)handleCls;
			void* ptr2 = (void*)handleRecord;
			if (Module1.EHUpdateCharacters((CSFeatureCls*)ptr, nObjID, (CRecord*)ptr2, (uint)UpdateCharacter) == 0)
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

	/// <summary>
	/// Requires a nonzero class handle and an object ID of at least 1; otherwise returns false.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool UpdateCharacters(nint handleCls, long nObjID, meUpdateCharacter UpdateCharacter)
	{
		bool result;
		if (handleCls != 0 && nObjID >= 1)
		{
			void* ptr = (void*)handleCls;
			if (Module1.EHUpdateCharacters((CSFeatureCls*)ptr, nObjID, (uint)UpdateCharacter) == 0)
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

	/// <summary>
	/// Always passes 1 as the second argument; a zero handle returns false.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool UpdateCharacters(nint handleNetCls)
	{
		bool result;
		if (handleNetCls != 0)
		{
			void* ptr = (void*)handleNetCls;
			if (Module1.EHUpdateCharacters((CGeomNetCls*)ptr, 1) == 0)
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
		bool result;
		if (Module1.dkm(pGeoNet) > 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public unsafe static string GetFlagFieldName()
	{
		string result = new string(Module1.dku());
		return result;
	}

	/// <summary>
	/// Uses an interval of 1000 records per batch.
	/// </summary>
	public static long BeginBatchWriteDatas(nint clsHandle)
	{
		long result = BeginBatchWriteDatas(clsHandle, 1000);
		return result;
	}

	public unsafe static long BeginBatchWriteDatas(nint clsHandle, short intervalBatchNum)
	{
		void* ptr = (void*)clsHandle;
		long result = Module1.dkt((CObjectSpace*)ptr, intervalBatchNum);
		return result;
	}

	/// <summary>
	/// The 64-bit batch handle is cast to int before the native call.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool EndBatchWriteDatas(long batHandle)
	{
		bool result;
		if (Module1.dks((int)batHandle) != 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The batch handle is cast to int as well; the other handles are native addresses passed as
	/// nints.
	/// </summary>
	public unsafe static long AppendReg(long batHandle, nint geoHandle, nint rcdHandle, nint infoHandle)
	{
		void* ptr = (void*)geoHandle;
		void* ptr2 = (void*)rcdHandle;
		void* ptr3 = (void*)infoHandle;
		long result = Module1.dkp((int)batHandle, (CGeomBase*)ptr, (CRecord*)ptr2, (PATTERN_INFOstruct*)ptr3);
		return result;
	}

	public unsafe static long AppendAtt(long batHandle, nint rcdHandle)
	{
		void* ptr = (void*)rcdHandle;
		long result = Module1.dkn((int)batHandle, (CRecord*)ptr);
		return result;
	}
}
