/*
 * Whether registry access goes through the WOW64 view the process gets by default
 * (WithRedirection) or through the base key opened explicitly (WithoutRedirection).
 */
namespace SyviTec.Model.CommonUtilites.WinRegistry
{
    public enum Wow3264Redirection
    {
        WithRedirection,
        WithoutRedirection
    }
}
