/*
 * Static wrappers that start and end a native progress dialog. Every shorter Start method funnels
 * into the five-argument Start with a total of 0. The shortcut methods pick a style, and
 * StartSimpleDelayWithRoll passes no caption. End closes the dialog, passing the immediate-close
 * flag as 1 or 0.
 */
using System;
using System.Runtime.InteropServices;

namespace City.Common
{
	public partial class ProgressBar
	{
		public static void Start(nint hwnd, ProgressBarStyle style, string caption, string comment)
		{
			ProgressBar.Start(hwnd, style, caption, comment, 0L);
		}

		public static void StartForHugeData(nint hwnd, string caption, string comment)
		{
			ProgressBar.Start(hwnd, ProgressBarStyle.ForHugeData, caption, comment, 0L);
		}

		public static void StartForCheckingData(nint hwnd, string caption, string comment)
		{
			ProgressBar.Start(hwnd, ProgressBarStyle.ForCheckingData, caption, comment, 0L);
		}

		public static void StartSimpleDelayWithRoll(nint hwnd, string comment)
		{
			ProgressBar.Start(hwnd, ProgressBarStyle.SimpleDelayWithRoll, null, comment, 0L);
		}

		/// <summary>
		/// Shows the progress dialog over hwnd in the given style; total is the step count, 0 when
		/// it is not known.
		/// </summary>
		public static unsafe void Start(nint hwnd, ProgressBarStyle style, string caption, string comment, long total)
		{
			// Both strings are pinned for the native call; a null caption or comment arrives there
			// as a null pointer.
			fixed (char* captionText = caption)
			{
				fixed (char* commentText = comment)
				{
					Module1._CUIStartProgress((void*)hwnd, (uint)style, captionText, commentText, total);
				}
			}
		}

		public static unsafe void End([MarshalAs(UnmanagedType.U1)] bool closeimmdiately)
		{
			Module1._CUIEndProgress((closeimmdiately ? 1 : 0), null);
		}
	}
}
