/*
 * Names the three visual states that the custom controls switch between when painting.
 */
namespace SyviTec.GUIViewAndController.GUI.Controls
{
	public enum ControlState
	{
		Unpressed = 0,
		Pressed = 1,
		MouseHover = 2
	}
}
