/*
 * Declares a 4-byte value type marked as a native C++ class, whose copy and release helpers only
 * forward their pointer arguments to Module1.csq and Module1.crg.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using std;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [MiscellaneousBits(64)]
    [NativeCppClass]
    [DebugInfoInPDB]
    internal struct AtlNative
    {
        [SpecialName]
        public unsafe static void Copy(AtlNative* target, AtlNative* source)
        {
            Module1.csq(target, source);
        }

        [SpecialName]
        public unsafe static void Release(AtlNative* target)
        {
            Module1.crg(target);
        }
    }
}
