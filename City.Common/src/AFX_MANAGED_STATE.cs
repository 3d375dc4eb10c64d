/*
 * Holds an integer state obtained from Utilties.AllocAfxManagedState at construction and returns
 * it through FreeAfxManagedState on Dispose; FreeState then zeroes the field, so a second Dispose
 * does nothing.
 */
namespace City.Common;

public class AFX_MANAGED_STATE : System.IDisposable
{
	private int state;

	public AFX_MANAGED_STATE()
	{
		state = Utilties.AllocAfxManagedState();
	}

	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}

		FreeState();
	}

	private void Destroy()
	{
		FreeState();
	}

	private void FreeState()
	{
		if (state != 0)
		{
			Utilties.FreeAfxManagedState(state);
			state = 0;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
