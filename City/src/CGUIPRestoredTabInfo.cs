/*
 * A 24-byte sequential value handled only through pointers: Assign copies source into destination
 * with Module1's assignment routine, and Destroy runs Module1's deleting destructor on the given
 * instance.
 */
#pragma warning disable 1591

using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct CGUIPRestoredTabInfo
{
    
    [System.Runtime.CompilerServices.SpecialName]
    unsafe public static void Assign(
        CGUIPRestoredTabInfo* destination,
        CGUIPRestoredTabInfo* source)
    {
        Module1._GUIPRestoredTabInfo__operator_equal(destination, source);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    unsafe public static void Destroy(CGUIPRestoredTabInfo* tabInfo)
    {
        Module1._GUIPRestoredTabInfo__scalar_deleting_destructor_(tabInfo);
    }
}
