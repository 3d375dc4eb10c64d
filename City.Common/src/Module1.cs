internal partial class Module1
{
	/// <summary>
	/// Both overloads bind to the same native entry point; this one also passes the exception.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("City.Common", EntryPoint = "ReportLoadFailure", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	public unsafe static extern void ReportLoadFailure(string message, System.Exception innerException);

	[System.Runtime.InteropServices.DllImport("City.Common", EntryPoint = "ReportLoadFailure", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	public unsafe static extern void ReportLoadFailure(string message);

	/// <summary>
	/// Set to 32 by _initatexit_app_domain, together with a 128-byte block for the list.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin and end are both set to the block's base, so the list starts empty.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal unsafe static void StartNativeModule(f.LanguageSupport* languageSupport)
	{
		bool counterIncremented = false;
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleText((NativeHandleSlot*)languageSupport, "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try { }
			finally
			{
				System.Threading.Interlocked.Increment(ref cea);
				counterIncremented = true;
			}
			dhs(languageSupport);
		}
		catch (System.Exception ex)
		{
			if (counterIncremented)
			{
				dhx(languageSupport, ex);
			}
			ReportLoadFailure(GetHandleText((NativeHandleSlot*)languageSupport), ex);
		}
		catch
		{
			if (counterIncremented)
			{
				dhx(languageSupport, null);
			}
			ReportLoadFailure(GetHandleText((NativeHandleSlot*)languageSupport), (System.Exception)null);
		}
	}

	/// <summary>
	/// Prepares the slot and returns the same pointer, so the call can be chained.
	/// </summary>
	internal unsafe static f.LanguageSupport* AttachHandle(f.LanguageSupport* languageSupport)
	{
		AllocHandle((NativeHandleSlot*)languageSupport);
		return languageSupport;
	}

	internal unsafe static void ReleaseHandle(f.LanguageSupport* languageSupport)
	{
		FreeHandle((NativeHandleSlot*)languageSupport);
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static NativeHandleSlot* AllocHandle(NativeHandleSlot* slot)
	{
		// Allocates a GCHandle with no target and stores it in the slot's first 4 bytes, narrowed
		// to int.
		nint val = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(int*)slot = (int)val;
		return slot;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void FreeHandle(NativeHandleSlot* slot)
	{
		// Rebuilds the GCHandle from those 4 bytes, frees it and zeroes the slot; the slot must
		// hold a live handle from AllocHandle.
		nint val = new System.IntPtr(*(int*)slot);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)val;
		handle.Free();
		*(int*)slot = 0;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static NativeHandleSlot* SetHandleText(NativeHandleSlot* slot, string text)
	{
		nint val = new System.IntPtr(*(int*)slot);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)val;
		// Replaces any earlier target; the handle value in the slot is unchanged.
		handle.Target = text;
		return slot;
	}

	internal unsafe static string GetHandleText(NativeHandleSlot* slot)
	{
		nint val = new System.IntPtr(*(int*)slot);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)val;
		// The cast requires the target to be a string or null.
		return (string)handle.Target;
	}

	internal unsafe static void RegisterAtExit()
	{
		_atexit_m_appdomain(&dil);
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool EnsureAtExitReady()
	{
		// dig is called only when the first dih check fails; the second dih check decides the
		// result, so it reflects what dig did.
		if (!dih())
		{
			dig();
		}
		return dih();
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (EnsureAtExitReady())
		{
			// Same set-up as _initatexit_app_domain but for ceq, cep and ceo; unlike it, this
			// method returns 0 when EnsureAtExitReady fails.
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			delegate*<void>* ptr = (delegate*<void>*)intPtr.ToPointer();
			ceq = ptr;
			cep = ptr;
			ceo = 32u;
			result = 1;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (EnsureAtExitReady())
		{
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			delegate*<void>* ptr = (delegate*<void>*)intPtr.ToPointer();
			__onexitbegin_app_domain = ptr;
			__onexitend_app_domain = ptr;
			__exit_list_size_app_domain = 32u;
		}
		// Returns 1 even when EnsureAtExitReady fails and nothing is allocated.
		return 1;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void SetSlotValue(NativeObjectSlot* slot, object value)
	{
		*(int*)slot = 0;
		dit(slot, value);
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static System.ValueType GetSlotValue(NativeObjectSlot* slot)
	{
		// Zero means an empty slot and yields null; otherwise the value is turned back into a
		// GCHandle and returned boxed as a ValueType.
		uint handleValue = (uint)(*(int*)slot);
		if (handleValue != 0)
		{
			nint value = new System.IntPtr(handleValue);
			return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static System.ModuleHandle GetThisModuleHandle()
	{
		return typeof(f.ThisModule).Module.ModuleHandle;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		// methodToken is not called: its pointer value is narrowed to int, resolved as a method
		// token in this module, and that method's native entry address is returned.
		System.IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
