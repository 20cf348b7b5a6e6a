namespace BetterSMS
{
    /// <summary>
    /// Corrections made to the text while it is typed.
    /// </summary>
    public static class TextCorrection
    {
        /// <summary>
        /// Capitalises the word just before the caret when it starts a sentence: it begins the
        /// text, or follows ".", "!" or "?" and a space. Returns true if the text was changed.
        /// Example: "hi. how" with the caret at the end gives "hi. How".
        /// </summary>
        public static bool FirstCapitalLetter(ref string text, int caret)
        {
            int end = caret;
            while (end > 0 && !char.IsLetterOrDigit(text[end - 1]))
                end--;
            int start = end;
            while (start > 0 && char.IsLetterOrDigit(text[start - 1]))
                start--;
            if (start == end || !char.IsLower(text[start]))
                return false;

            int before = start;
            while (before > 0 && char.IsWhiteSpace(text[before - 1]))
                before--;
            if (before > 0 && (before == start || ".!?".IndexOf(text[before - 1]) < 0))
                return false;

            text = text.Substring(0, start) + char.ToUpper(text[start]) + text.Substring(start + 1);
            return true;
        }
    }
}
