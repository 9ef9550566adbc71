using System;
using System.Linq;

public static class UniqueIdGenerator
{
    /// <summary>
    /// One shared generator; System.Random is not thread-safe, so each draw holds its lock, as
    /// calls come from several socket threads.
    /// </summary>
    static private System.Random m_Random = new System.Random();
    /// <summary>
    /// Returns ten random characters, or "prefix_" plus them when a prefix is given.
    /// </summary>
    public static string GenerateId(string p_Prefix = null)
    {
        var l_Id = GenerateRandomString(10);
        if (p_Prefix != null)
        {
            l_Id = string.Format("{0}_{1}", p_Prefix, l_Id);
        }
        return l_Id;
    }

    public static string GenerateRandomString(int length = 20)
    {
        // Each character is drawn from 36 uppercase letters and digits.
        lock (m_Random)
        {
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[m_Random.Next(s.Length)]).ToArray());
        }
    }
}
