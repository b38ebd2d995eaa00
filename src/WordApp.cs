using System;
using System.Text;
using Microsoft.Office.Interop.Word;

namespace McBank.WordApp
{
    public static class WordExtensions
    {
        /// <summary>Writes stored content (text, or UTF-8 bytes) into the range, in the regular font.</summary>
        public static void ToWord(this Range range, object content)
        {
            if (content == null || content is DBNull) return;
            range.Text = content as string ?? Encoding.UTF8.GetString((byte[])content);
            range.Font.Reset();
        }
    }

    public static class WordControl
    {
        public static float WordFontSize = 13;
    }
}
