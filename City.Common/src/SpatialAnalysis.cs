/*
 * Static spatial-analysis entry points with two static events, AppendLog and Step. Their add and
 * remove accessors are synchronized. Their raise helpers copy the delegate first, so a concurrent
 * unsubscribe cannot null it between the check and the call. MergeReg takes a class's native
 * handle and runs the region merge on it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using City.Data;

namespace City.Common
{
	unsafe public class SpatialAnalysis
	{
		private static AppendLogEventHandler AppendLogEvent;

		public static event AppendLogEventHandler AppendLog
		{
			// On a static accessor, Synchronized locks on the type, so concurrent subscriptions do
			// not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				AppendLogEvent = (AppendLogEventHandler) Delegate.Combine(AppendLogEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				AppendLogEvent = (AppendLogEventHandler) Delegate.Remove(AppendLogEvent, value);
			}
		}

		protected static void raise_AppendLog(object sender, AppendLogEventArgs e)
		{
			AppendLogEventHandler appendLogEvent = AppendLogEvent;
			if (appendLogEvent != null)
			{
				appendLogEvent(sender, e);
			}
		}

		private static StepEventHandler StepEvent;

		public static event StepEventHandler Step
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				StepEvent = (StepEventHandler) Delegate.Combine(StepEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				StepEvent = (StepEventHandler) Delegate.Remove(StepEvent, value);
			}
		}

		protected static void raise_Step(object sender, StepEventArgs e)
		{
			StepEventHandler stepEvent = StepEvent;
			if (stepEvent != null)
			{
				stepEvent(sender, e);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool MergeReg(SpaceClass cls)
		{
			bool flag;
			CSFeatureCls* ptr;
			
			IntPtr intPtr = cls.ObjectClsHandle;
			ptr = (CSFeatureCls*) intPtr.ToPointer();
			// Only the feature class pointer is passed, with every other argument null or 0; a
			// positive result means success, and zero or a negative result means failure.
			if (Module1.sf_MergeRegion0(ptr, null, null, 0, null) > 0)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			return flag;
		}
	}
}
