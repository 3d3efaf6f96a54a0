/*
 * Rates a password by its length and by how many of four character classes it contains (digit,
 * lowercase, uppercase, ASCII punctuation or space), mapping the result to a progress value.
 */
namespace actgui.Helper
{
    using System.Text.RegularExpressions;

    public static class PasswordStrengthHelper
    {
        private static readonly Regex DigitRegex = new Regex(@"\d+", RegexOptions.Compiled);
        private static readonly Regex LowerRegex = new Regex("[a-z]", RegexOptions.Compiled);
        private static readonly Regex UpperRegex = new Regex("[A-Z]", RegexOptions.Compiled);
        private static readonly Regex SpecialRegex = new Regex(@"[ !""#$%&'()*+,\-./:;<=>?@\[\]\\^_`{|}~]", RegexOptions.Compiled);

        /// <summary>
        /// A password under 8 characters scores 0.1. Otherwise the score depends on the class
        /// count: two or fewer give 0.1, three give 0.4, four give 0.8. For example, "abcdefgh"
        /// gives 0.1, "Abcdefg1" gives 0.4 and "Abcdefg1!" gives 0.8.
        /// </summary>
        public static double PasswordStrengthToProgress(string password)
        {
            if (string.IsNullOrEmpty(password)) return 0;
            if (password.Length < 8) return 0.1;

            var matchCount = 0;
            if (DigitRegex.IsMatch(password)) matchCount += 1;
            if (LowerRegex.IsMatch(password)) matchCount += 1;
            if (UpperRegex.IsMatch(password)) matchCount += 1;
            if (SpecialRegex.IsMatch(password)) matchCount += 1;

            if (matchCount <= 2) return 0.1;
            if (matchCount == 3) return 0.4;
            if (matchCount >= 4) return 0.8;
            
            return 0;
        }

        /// <summary>
        /// Strong means at least 8 characters with all four classes present.
        /// </summary>
        public static bool IsPasswordStrong(string password)
        {
            return !string.IsNullOrEmpty(password) && PasswordStrengthToProgress(password) >= 0.8;
        }
    }
}
