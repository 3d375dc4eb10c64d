/*
 * Size values per field type, kept as public static shorts, so any caller can read or change them.
 * TimeLength is 10, written as 8 + 2, and the text and media kinds share 256.
 */
namespace City.Common;

public class FieldTypeLength
{
	public static short ByteLenth = 1;

	public static short BoolLength = 1;

	public static short ShortLength = 2;

	public static short LongLength = 4;

	public static short Int64Length = 8;

	public static short FloatLength = 4;

	public static short DoubleLenth = 8;

	public static short DateLength = 4;

	public static short TimeLength = 8 + 2;

	public static short TextLength = 256;

	public static short PuctureLength = 256;

	public static short SoundLength = 256;

	public static short VideoLength = 256;

	public static short ExtLength = 256;

	public static short BlobLength = 12;

	public static short BinDataLength = 12;

	public static short TimestampLength = 16;

	public static short NumericLength = 22;
}
