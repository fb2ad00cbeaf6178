using System.Text;

public static class ConvertUtil
{
    /// <summary>
    /// The MD5 digest of the text's UTF-8 bytes as 32 lower-case hex digits.
    /// </summary>
    public static string MD5(string _text)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(_text));
        return System.Convert.ToHexString(hash).ToLowerInvariant();
    }
}
