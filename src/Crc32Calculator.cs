namespace WelneLix
{
    /// <summary>
    /// The CRC-32 of zip entries, computed by SharpZipLib's Crc32.
    /// </summary>
    public static class Crc32Calculator
    {
        public static uint Compute(byte[] data)
        {
            ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            crc.Update(data);
            return (uint)crc.Value;
        }
    }
}
