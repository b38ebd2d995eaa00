using System.Data.SQLite;

namespace McBank.TreeHelper
{
    public class ToolTipProvider
    {
        /// <summary>The open connection to the question bank; the program opens it.</summary>
        public static SQLiteConnection conn;
    }
}
