/*
 * Progress styles; HasStop to Delayed are single bits, and Default equals HasComment.
 */
namespace City.Common
{
	public enum ProgressBarStyle
	{
		SimpleDelayWithRoll = 131108,
		ForCheckingData = 3350,
		ForHugeData = 1487,
		ForTimeUnknown = 1124,
		Delayed = 131072,
		NoPumpMsg = 65536,
		HasLogState = 2048,
		HasLeftTime = 128,
		HasPastTime = 64,
		Roll = 32,
		HasLog = 16,
		HAsPercent = 8,
		HasComment = 4,
		HasPause = 2,
		HasStop = 1,
		Default = 4
	}
}
