// Stand-in for the native GIS engine that City.dll and City.Common.dll were built over; the
// engine itself can't be had (see stubs/GisEngine/README.md). Engine objects live in a managed
// table: the pointer handed to the libraries is a small native block that leads back to its
// object, or real memory where the libraries read it by offset.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public unsafe partial class Engine
{
	static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();

	/// <summary>A zeroed native block of <paramref name="size"/> bytes that leads back to o.</summary>
	public static void* Wrap(object o, int size = 16)
	{
		IntPtr p = Marshal.AllocHGlobal(size);
		memset((void*)p, 0, (uint)size);
		lock (objects) objects[p] = o;
		return (void*)p;
	}

	/// <summary>The object a block leads back to, or null.</summary>
	public static T Unwrap<T>(void* p) where T : class
	{
		object o;
		lock (objects) objects.TryGetValue((IntPtr)p, out o);
		return o as T;
	}

	/// <summary>Forgets and frees a block made by Wrap.</summary>
	public static void Unwrap(void* p)
	{
		bool had;
		lock (objects) had = objects.Remove((IntPtr)p);
		if (had) Marshal.FreeHGlobal((IntPtr)p);
	}

	// memory
	public static void* csz(uint size) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 1u)); }
	public static void* @new(uint size) { void* p = csz(size); memset(p, 0, size); return p; }
	public static void crm(void* p) { if (p != null) Marshal.FreeHGlobal((IntPtr)p); }
	public static void crm(nint p) { crm((void*)p); }
	public static void delete(void* p) { crm(p); }
	public static void* memcpy(void* dst, void* src, uint n) { Buffer.MemoryCopy(src, dst, n, n); return dst; }
	public static void* memset(void* dst, int value, uint n) { for (uint i = 0; i < n; i++) ((byte*)dst)[i] = (byte)value; return dst; }
}
