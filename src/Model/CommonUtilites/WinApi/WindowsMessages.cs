namespace SyviTec.Model.CommonUtilites.WinApi
{
    /// <summary>
    /// Window message and hit-test codes passed to User32.SendMessage.
    /// </summary>
    public static class WindowsMessages
    {
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
    }
}
