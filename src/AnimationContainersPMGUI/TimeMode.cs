// The clock of a PMGUI tween: game time (Time.time) or real time.
namespace AnimationContainersPMGUI
{
	public enum TimeMode
	{
		GameTime,
		RealTime
	}
}
