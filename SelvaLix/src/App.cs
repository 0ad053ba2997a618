/*
 * Declares two enums; Level and Default are zero, so default-initialized fields take them.
 */
namespace SelvaLix
{
    public enum AdaptiveTypes
    {
        Level,
        LowPass,
        HiPass,
        BandPass,
        BandStop,
        MFile,
        None
    }

    public enum ButtonLayout
    {
        Default,
        ISO
    }
}
