/*
 * Names the GUI shows in window and message box captions.
 */
namespace SyviTec.GUIViewAndController.GUI
{
    internal static class GuiConstants
    {
        public const string ApplicationFullName = "Get System Information";
    }
}
