using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using LiteDB;
using McBank.TreeHelper;

namespace McBank.Common
{
    /// <summary>Runs SQL on the question bank; args bind to @0, @1, … in order, an ObjectId as its hex string.</summary>
    public static class DbConnect
    {
        public static DataTable Select(string sql, params object[] args) { return Select(sql, ToolTipProvider.conn, args); }

        public static DataTable Select(string sql, SQLiteConnection conn, params object[] args)
        {
            var table = new DataTable();
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@" + i, args[i] is ObjectId ? args[i].ToString() : args[i]);
                using (var adapter = new SQLiteDataAdapter(cmd)) adapter.Fill(table);
            }
            return table;
        }

        /// <summary>The column's value in the first row, null when there is no row.</summary>
        public static object ReadImage(string sql, string column, SQLiteConnection conn, params object[] args)
        {
            DataTable table = Select(sql, conn, args);
            return table.Rows.Count > 0 ? table.Rows[0][column] : null;
        }
    }

    public static class PublicVars
    {
        public static float AnswerLeftIndent = 1f; // cm
        public static float SpaceBeforeSQuestion = 6f; // pt
        public static string QuestNoColor = "1", QuestABColor = "1";
        public static string EPrintPaperContent = "vPrintPaperContent";
        public static PaperInfo CurPaperInfo = new PaperInfo();
    }

    /// <summary>The paper being printed.</summary>
    public class PaperInfo
    {
        public ObjectId ID = ObjectId.Empty;
        public string QuestNoPrefix = "Câu ";
    }

    public static class Config
    {
        /// <summary>The appSettings value of that name in the running program's config file.</summary>
        public static string ReadStrSetting(string name) { return ConfigurationManager.AppSettings[name]; }
    }

    public static class StringFunctions
    {
        public static int ParseInt(object value, int defaultValue) { return int.TryParse(value.AsString(), out int result) ? result : defaultValue; }
        public static string AsString(this object value) { return value == null || value is DBNull ? "" : value.ToString(); }
        public static string UpperCase(this string value) { return value.ToUpper(); }
    }

    public static class PubFuncs
    {
        public static string DateToStr(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToDateTime(value).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>The ObjectId of a stored ID; throws for a missing one.</summary>
        public static ObjectId GetID(object value) { return new ObjectId((string)value); }
    }
}
