/*
 * Buffer corner styles; CircleAngle, as 0, is the enum's default value.
 */
namespace City.Common
{
	public enum BufferType
	{
		SharpAngle = 1,
		CircleAngle = 0
	}
}
