namespace f
{
	/// <summary>
	/// Stands for this module: its type's Module is City.Common.dll, whose method tokens
	/// Module1.ResolveFunctionPointer resolves.
	/// </summary>
	internal class ThisModule
	{
	}
}
