public static class UtilStrings {
  public static string TrimSpace(string untrimmed) {
    return string.IsNullOrEmpty(untrimmed) ? string.Empty : untrimmed.Trim();
  }

  public static string ReplaceUnsafeChars(string source) {
    // Ampersands are replaced first, so the & inside the &apos; and &quot; added later is not
    // escaped a second time.
    source = source.Replace("&", "&amp;");
    source = source.Replace("'", "&apos;");
    source = source.Replace("\"", "&quot;");
    return source;
  }
} // class UtilStrings
