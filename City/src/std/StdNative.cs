/*
 * Declares a one-byte value type marked as a native C++ class, whose only helper forwards its copy
 * arguments to Module1.crc.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
    [MiscellaneousBits(64)]
    [NativeCppClass]
    [DebugInfoInPDB]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct StdNative
    {
        [SpecialName]
        public unsafe static void Copy(StdNative* target, StdNative* source)
        {
            Module1.crc(target, source);
        }
    }
}
