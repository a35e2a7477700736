/// <summary>
/// The kinds of input a DRANETECEventDispatcher passes on to its receivers.
/// </summary>
public enum DRANETECEventTypeEnum
{
	Tap,
	Panning,
	Zooming,
	Swipe,
	Hover,
	Press,
	Click,
	DoubleClick,
}
