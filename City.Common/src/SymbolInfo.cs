/*
 * Base class storing a readonly SymbolType; its ToHandle returns 0 unless overridden.
 */
namespace City.Common;

public class SymbolInfo
{
	public readonly SymbolType SymbolType;

	protected SymbolInfo()
	{
	}

	protected SymbolInfo(SymbolType symbolType)
	{
		SymbolType = symbolType;
	}

	public virtual nint ToHandle()
	{
		return 0;
	}
}
