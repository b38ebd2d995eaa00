// The printing module's example: prints one paper of an SQLite question bank into a new document
// (of the Word stand-in) and writes the document's text, one paragraph a line.
using System;
using System.Data;
using System.Data.SQLite;
using System.Text;
using LiteDB;
using McBank.Common;
using McBank.Print;
using McBank.TreeHelper;
using Microsoft.Office.Interop.Word;

namespace PrintPaper
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Needs the bank file and the paper's ID; a third argument of exactly "answers" asks
            // for the answers. With fewer arguments it returns 2 before anything is opened.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PrintPaper.exe BANK.db PAPERID [answers]");
                return 2;
            }
            // UTF-8 with no byte-order mark, so accented text such as the "Câu " prefix prints
            // intact.
            Console.OutputEncoding = new UTF8Encoding(false);
            // DbConnect.Select without a connection argument uses this static field, so it is
            // opened before the query.
            ToolTipProvider.conn = new SQLiteConnection("Data Source=" + args[0]);
            ToolTipProvider.conn.Open();
            PublicVars.CurPaperInfo.ID = new ObjectId(args[1]);
            bool answers = args.Length > 2 && args[2] == "answers";
            var doc = new Document();
            int questNo = 1;
            foreach (DataRow quest in DbConnect.Select("SELECT * FROM " + PublicVars.EPrintPaperContent + " WHERE PaperID=@0 AND ParentID IS NULL ORDER BY OrderNo", PublicVars.CurPaperInfo.ID).Rows)
            {
                int children = StringFunctions.ParseInt(quest["NoOfChildren"], 0);
                if (children > 0)
                    PrintCommon.M_PrintExamQuest(doc, quest, questNo, answers, 2);
                else
                    PrintCommon.S_PrintExamQuest(doc, quest, questNo, answers, 2);
                // A group uses one number per child and anything else uses one: a group of two at
                // 5 leaves the next question at 7.
                questNo += Math.Max(children, 1);
            }
            foreach (Paragraph paragraph in doc.Paragraphs)
                Console.WriteLine(paragraph.Range.Text.TrimEnd('\r', '\a'));
            return 0;
        }
    }
}
