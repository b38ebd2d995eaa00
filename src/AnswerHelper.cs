using System;

namespace McBank.Question
{
    public static class AnswerHelper
    {
        /// <summary>An answer's number as its letter: 1 is "A", 2 is "B", …</summary>
        public static string ChangeToABC(object answer) { return ((char)('A' + Convert.ToInt32(answer) - 1)).ToString(); }
    }
}
