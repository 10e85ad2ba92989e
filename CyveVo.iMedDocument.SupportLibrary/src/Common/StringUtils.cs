using System;
using System.IO;
using System.Text;

namespace CyveVo.iMedDocument.SupportLibrary.Common
{
  /// <summary>
  /// Small string helpers for logging values and repairing text whose punctuation was mis-decoded.
  /// </summary>
  public static class StringUtils
  {
    private const string RightApostrophe = "’";
    /// <summary>
    /// Each "badly encoded" constant is the UTF-8 bytes of the character beside it read back as a
    /// single-byte Windows code page.
    /// </summary>
    private const string RightApostropheBadlyEncoded = "â€™";

    private const string LeftDoubleQuote = "“";
    private const string LeftDoubleQuoteBadlyEncoded = "â€œ";

    private const string RightDoubleQuote = "”";
    private const string RightDoubleQuoteBadlyEncoded = "â€\u009D";

    public static string ToString(object obj, string defaultValue)
    {
      if (obj == null)
      {
        return defaultValue;
      }
      return obj.ToString();
    }

    public static string LogValue(string s)
    {
      // Strings longer than 500 characters are cut to their first 30 in the log, so a
      // 1200-character value logs as 30 characters plus "(1200 characters total)".
      if (s != null && s.Length > 500)
      {
        return String.Format(@"'{0}...' ({1} characters total)",
          s.Substring(0, 30), s.Length);
      }
      return "'" + s + "'";
    }

    public static Encoding DetectEncoding(byte[] bytes)
    {
      // The second argument lets the reader pick the encoding from a byte order mark, and with no
      // mark it stays on UTF-8.
      using (StreamReader reader = new StreamReader(new MemoryStream(bytes), true))
      {
        // CurrentEncoding is only settled after the first read, so a line must be read before
        // asking for it.
        reader.ReadLine();
        return reader.CurrentEncoding;
      }
    }

    public static string FixBadEncoding(string s)
    {
      // Only these three characters are repaired; any other mis-decoded sequence passes through
      // unchanged.
      string revised = s.Replace(
        RightApostropheBadlyEncoded, RightApostrophe).Replace(
        LeftDoubleQuoteBadlyEncoded, LeftDoubleQuote).Replace(
        RightDoubleQuoteBadlyEncoded, RightDoubleQuote);

      return revised;
    }
  }
}
