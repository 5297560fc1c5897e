/*
 * The colours MainForm gives its custom controls: a gray idle border, a teal theme for pressed
 * and hovered states, and the white form background.
 */
using System.Drawing;

namespace SyviTec.GUIViewAndController.GUI
{
    internal static class ColoursConstants
    {
        public static readonly Color GrayBorderColor = Color.FromArgb(190, 190, 190);

        public static readonly Color UnpressedContolsThemeColor = Color.FromArgb(0, 109, 92);

        public static readonly Color PressedControlsThemeColor = Color.FromArgb(0, 80, 68);

        public static readonly Color MouseHoverControlsThemeColor = Color.FromArgb(0, 145, 122);

        public static readonly Color PressedReportPathTextBoxBorderColor = Color.FromArgb(0, 80, 68);

        public static readonly Color MouseHoverReportPathTextBoxBorderColor = Color.FromArgb(0, 145, 122);

        public static readonly Color UnpushedSelectFolderButtonColor = Color.FromArgb(90, 90, 90);

        public static readonly Color DefaultCommonBackgroundColor = Color.White;

        public static readonly Color MousePressedCommonBackgroundColor = Color.FromArgb(232, 232, 232);
    }
}
