/*
 * Multiplies as long, so 4096 gives 4294967296, beyond int.
 */
namespace Enterprise.Common
{
    public static class BytesCalculator
    {
        public static long ConvertMegabytesToBytes(int megabytes)
        {
            return megabytes * 1024L * 1024L;
        }
    }
}
