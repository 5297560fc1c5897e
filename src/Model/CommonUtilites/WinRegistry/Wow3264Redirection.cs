namespace SyviTec.Model.CommonUtilites.WinRegistry
{
    /// <summary>
    /// Whether registry access goes through the WOW64 view the process gets by default
    /// (WithRedirection) or through the base key opened explicitly (WithoutRedirection).
    /// </summary>
    public enum Wow3264Redirection
    {
        WithRedirection,
        WithoutRedirection
    }
}
