// Stand-in for NGUI: UISlider, a progress bar the player drags (the value is kept by UIProgressBar).
public class UISlider : UIProgressBar
{
}
