// Replacement for the maker's CCSharpUtils.CCSystem library: only the conversion that UsbData calls.
namespace CCSharpUtils.CCSystem.Extensions
{
    public static class ByteSizeExtensions
    {
        /// <summary>
        /// Binary gigabytes: bytes divided by 2^30.
        /// </summary>
        public static double BytesToGigabytes(this double bytes)
        {
            return bytes / 1073741824.0;
        }
    }
}
