// Part of the NGUI stand-in: the scroll bar of a scroll view; its value is the scroll position (0..1).
public class UIScrollBar : UISlider
{
}
