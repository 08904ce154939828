// Part of the NGUI stand-in: a progress bar that the player can drag (dragging is not simulated).
public class UISlider : UIProgressBar
{
}
