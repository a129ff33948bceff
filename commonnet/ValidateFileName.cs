using System;
using System.Text;

namespace commonnet
{
    /// <summary>
    /// Makes a job or pack name one that can name a CMB file and a job on the printer.
    /// </summary>
    public static class ValidateFileName
    {
        /// <summary>
        /// The longest name kept.
        /// </summary>
        public const int MaxNameLength = 64;

        private const string InvalidChars = "\\/:*?\"<>|";

        /// <summary>
        /// Reduces name, in place, to a valid name: the folder and the .cmb/.cmb.gz ending are
        /// dropped, characters a file name cannot hold become '_', and the name is cut to
        /// MaxNameLength. Returns makeValid when characters had to be replaced or cut.
        /// </summary>
        public static CmbFileNameValid GetValidName(StringBuilder name)
        {
            string text = name.ToString();
            text = text.Substring(text.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            if (text.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(0, text.Length - 3);
            if (text.EndsWith(".cmb", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(0, text.Length - 4);
            text = text.Trim();

            var valid = new StringBuilder(text.Length);
            foreach (char c in text)
                valid.Append(c < ' ' || InvalidChars.IndexOf(c) >= 0 ? '_' : c);
            if (valid.Length > MaxNameLength)
                valid.Length = MaxNameLength;

            CmbFileNameValid result = valid.ToString() == text ? CmbFileNameValid.valid : CmbFileNameValid.makeValid;
            name.Length = 0;
            name.Append(valid);
            return result;
        }
    }
}
