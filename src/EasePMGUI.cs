// The easing curve of a PMGUI tween (EquationsPMGUI.ChangeVector).
public enum EasePMGUI
{
	EaseOutExpo
}
