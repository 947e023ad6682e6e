/*
 * Accepts a nickname only if it has 4 to 8 UTF-16 characters, no spaces, and only ASCII letters
 * and digits, Japanese kana, CJK ideograph and radical blocks, and fullwidth or halfwidth letter,
 * digit and katakana forms.
 */
using System.Text.RegularExpressions;

public static class NicknameFilter
{
    /// <summary>
    /// Both bounds are inclusive, and text must not be null since Length is read first.
    /// </summary>
    public static readonly int kMaxNicknameLength = 8;
    public static readonly int kMinNicknameLength = 4;

    public static bool IsValid(string text)
    {
        // "abcdefghi" (9 characters) fails here, as does "ab c".
        if (text.Length > kMaxNicknameLength || text.Contains(" "))
        {
            return false;
        }

        if (text.Length < kMinNicknameLength)
        {
            return false;
        }

        string pattern = "^[a-zA-Z0-9\\u3041-\\u3096\\u30A0-\\u30FF\\u3400-\\u4DB5\\u4E00-\\u9FCB\\uF900-\\uFA6A\\u2E80-\\u2FD5\\uFF10-\\uFF19\\uFF21-\\uFF3A\\uFF41-\\uFF5A\\uFF66-\\uFF9D]+";
        Regex regex = new Regex(pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
        var m = regex.Match(text);
        // The pattern is anchored only at the start, so the match length must equal the text
        // length: "abcd!" matches "abcd", and 4 ≠ 5 rejects it.
        if (m.Value.Length != text.Length)
        {
            return false;
        }

        // A failed match has an empty value and is rejected above, so this line only sees
        // successes.
        return m.Success;
    }
}
