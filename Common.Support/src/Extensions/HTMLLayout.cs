/*
 * Lists HTML layout choices; only one value is defined.
 */
namespace Common.Support.Extensions
{
    public enum HTMLLayout
    {
        BasicLayout1,
    }
}
