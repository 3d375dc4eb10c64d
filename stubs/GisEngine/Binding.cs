// Stand-in binding: makes the library's native-call classes derive from the GIS engine stand-in
// (stubs/GisEngine), so the first commit's Module1.x / NativeMethods.x / CModule.x calls resolve to it.
internal partial class Module1 : Engine { }
#if CITY_DLL
internal class NativeMethods : Engine { }
internal class CModule : Engine { }
#endif
#if CITY_DLL
// City.Data.Character is City.dll's own type, so the engine's characteristic bits become that
// array here, one entry per bit set, lowest first.
internal partial class Module1
{
	internal static City.Data.Character[] GetCharacterArr(int bits)
	{
		System.Collections.Generic.List<City.Data.Character> list = new System.Collections.Generic.List<City.Data.Character>();
		for (int i = 0; i < 32; i++)
			if ((bits & (1 << i)) != 0)
				list.Add((City.Data.Character)(1 << i));
		return list.ToArray();
	}
}
#endif
