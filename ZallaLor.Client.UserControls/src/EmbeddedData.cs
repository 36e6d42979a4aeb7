using System;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Constants the obfuscator hid and the code reads by index. They are not decoded here: each call
    /// throws, naming the index it was asked for.
    /// </summary>
    public static class EmbeddedData
    {
        public static int GetInt(int index)
        {
            throw new NotSupportedException($"EmbeddedData.GetInt({index}): hidden constant, not decoded.");
        }

        public static double GetDouble(int index)
        {
            throw new NotSupportedException($"EmbeddedData.GetDouble({index}): hidden constant, not decoded.");
        }
    }

    /// <summary>
    /// Strings the obfuscator hid and the code reads by index. They are not decoded here: each call
    /// throws, naming the index it was asked for.
    /// </summary>
    public static class StringResources
    {
        public static string GetString(int index)
        {
            throw new NotSupportedException($"StringResources.GetString({index}): hidden string, not decoded.");
        }
    }
}
