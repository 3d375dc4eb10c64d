/*
 * Update kinds as numeric codes; Topo and Att share 208, and Info and ModifyTimeUser share 16.
 */
namespace City.Common
{
	public enum meUpdateCharacter
	{
		Create = 255,
		GUID = 4,
		Move = 48,
		Info = 16,
		Topo = 208,
		Att = 208,
		Copy = 244,
		LineTopo = 256,
		LineLenth = 128,
		NodZ = 64,
		NodXY = 32,
		ModifyTimeUser = 16,
		CreateTimeUser = 8,
		DefautAtt = 2,
		DefautParam = 1
	}
}
