/// <summary>
/// CRC-32 (IEEE) of a byte block, used to sign the game server requests.
/// </summary>
public static class Crc32
{
    public static uint Compute(byte[] bytes)
    {
        return System.IO.Hashing.Crc32.HashToUInt32(bytes);
    }
}
