/*
 * Checks PrintCommon's printing by reading back the in-memory Word document: its text, the format
 * of chosen characters, its option controls and its tables. Each test builds a new in-memory
 * SQLite bank from Schema.sql and its own rows, and Bank points the static ToolTipProvider.conn,
 * which DbConnect reads, at that bank. The assembly attribute turns off parallel runs, so no two
 * tests use that connection at once. xUnit makes a class instance per test, so each test starts
 * with an empty document, and Print swaps in a fresh one for each print. The AnswerTable test
 * prints inside a second AppDomain that reads another config file.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using LiteDB;
using McBank.Common;
using McBank.Print;
using McBank.TreeHelper;
using Microsoft.Office.Interop.Word;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace McBank.Tests
{
    public class PrintCommonTests
    {
        const string Paper = "650000000000000000000f01";
        // A question with four short answers, its place on the paper (answers printed 3, 1, 4, 2), and a
        // group question with two children, all three on the paper.
        const string Quest = "INSERT INTO Question (QuestionID, QuestionNbr, Question, NoOfAnswers, MaxAnswerLen, TheAnswer, Answer1, Answer2, Answer3, Answer4) VALUES ('6500000000000000000000a1', 't01', 'Q', 4, 40, 2, '<1>', '<2>', '<3>', '<4>');";
        const string OnPaper = "INSERT INTO PaperContent VALUES ('" + Paper + "', '6500000000000000000000a1', 1, 3, 1, 4, 2, 5);";
        const string Group = "INSERT INTO Question (QuestionID, ParentID, QuestionNbr, Question, NoOfChildren, ChildYN, ChildOrderNo, NoOfAnswers, MaxAnswerLen, TheAnswer, Answer1, Answer2) VALUES "
            + "('6500000000000000000000b0', NULL, 'g1', 'Câu [<1>] và [<2>] ({<1>}-{<2>}):', 2, 0, NULL, 0, 0, 0, NULL, NULL), "
            + "('6500000000000000000000b1', '6500000000000000000000b0', 'g1.1', '(<1>) X?', 0, 1, 1, 2, 40, 1, 'x1', 'x2'), "
            + "('6500000000000000000000b2', '6500000000000000000000b0', 'g1.2', '(<2>)', 0, 1, 2, 2, 40, 2, 'y1', 'y2'); "
            + "INSERT INTO PaperContent VALUES ('" + Paper + "', '6500000000000000000000b0', 2, 1, 2, 3, 4, 5), ('" + Paper + "', '6500000000000000000000b1', 3, 2, 1, 3, 4, 5), ('" + Paper + "', '6500000000000000000000b2', 4, 1, 2, 3, 4, 5);";

        // A child question whose text is only its tag.
        const string Tag = "INSERT INTO Question (QuestionID, QuestionNbr, Question, ChildYN, ChildOrderNo, NoOfAnswers, MaxAnswerLen, TheAnswer, Answer1, Answer2) VALUES ('6500000000000000000000b2', 'c2', '(<2>)', 1, 2, 2, 40, 1, '<1>', '<2>');";

        /// <summary>
        /// A new document's text is a single "\r", and nothing is ever inserted after it, so every
        /// expected text ends with that mark.
        /// </summary>
        Document doc = new Document();

        /// <summary>A new in-memory bank made from Schema.sql, holding the test's own rows.</summary>
        static void Bank(string rows)
        {
            // A ":memory:" database lives only with its connection, so each call gives an empty
            // bank, and the shared static now points at it.
            ToolTipProvider.conn = new SQLiteConnection("Data Source=:memory:");
            ToolTipProvider.conn.Open();
            // Schema and rows go in one command text, which runs all its statements; Schema.sql is
            // read from the working directory.
            Run(File.ReadAllText("Schema.sql") + rows);
        }

        static void Run(string sql) { using (var cmd = new SQLiteCommand(sql, ToolTipProvider.conn)) cmd.ExecuteNonQuery(); }

        /// <summary>
        /// The first row of the result; throws when there is none.
        /// </summary>
        static DataRow Row(string sql) { return DbConnect.Select(sql).Rows[0]; }

        /// <summary>
        /// Content's text starts at position 0, so an index into it is a document position; the
        /// text must occur, and its first occurrence is taken.
        /// </summary>
        Range At(string text, int length)
        {
            Range range = doc.Content;
            int start = range.Text.IndexOf(text);
            range.SetRange(start, start + length);
            return range;
        }

        string Print(DataRow quest, int questNo, int printNbr)
        {
            doc = new Document();
            PrintCommon.S_PrintExamQuest(doc, quest, questNo, true, printNbr);
            return doc.Content.Text;
        }

        static string[] Controls(Document doc) { return doc.InlineShapes.Select(s => (OptionControl)s.OLEFormat.Object).Select(c => c.HTMLName + "=" + c.Value).ToArray(); }

        static string CellText(Table table, int row, int column) { return table.Cell(row, column).Range.Text.TrimEnd('\a'); }

        [Fact]
        public void PrintGroupWritesTheStoredGroup()
        {
            // Stored as BLOBs of UTF-8 bytes, the accented text must come back whole; only the
            // group named "2" is printed.
            Bank("INSERT INTO SamplePaperGroup VALUES ('" + Paper + "', '1', CAST('Phần I' AS BLOB)), ('" + Paper + "', '2', CAST('Phần II: Tự luận' AS BLOB));");
            PrintCommon.PrintGroup(doc, new ObjectId(Paper), "2");
            Assert.Equal("\rPhần II: Tự luận\r", doc.Content.Text);
        }

        [Fact]
        public void ExamQuestionIsNumberedWithItsAnswersAndTheRightOneMarked()
        {
            Bank(Quest);
            PrintCommon.S_PrintExamQuest(doc, Row("SELECT * FROM Question"), 1, true, 2);
            // TheAnswer 2 gives "B", the letter AnswerHelper.ChangeToABC makes of 2; with
            // MaxAnswerLen 40, all four answers share one tab-separated line, unlike with the 130
            // in AnswerLayouts.
            Assert.Equal("Câu 1: Q\rA. <1>\tB. <2>\tC. <3>\tD. <4>\r\r", doc.Content.Text);
            Assert.Equal(1, At("Câu 1:", 6).Font.Bold);
            Assert.Equal(0, At(" Q", 2).Font.Bold);
            // Only the right answer's letter is red and double-underlined; the answer text after
            // it keeps the regular font.
            Assert.Equal(WdColor.wdColorRed, At("B.", 1).Font.Color);
            Assert.Equal(WdUnderline.wdUnderlineDouble, At("B.", 1).Font.Underline);
            Assert.Equal(WdUnderline.wdUnderlineNone, At("A.", 1).Font.Underline);
            Assert.Equal(0, At("<2>", 3).Font.Bold);
        }

        [Fact]
        public void WebQuestionGetsARowAndAnOptionPerAnswer()
        {
            Bank(Quest + OnPaper);
            // Web printing gives one paragraph per answer, in the paper's order, and adds an
            // option control for each, named "Q", the question number, "_" and the paper's OrderNo
            // (here 3 and 1), valued by position from 1 to 4.
            PrintCommon.S_PrintWeb(doc, Row("SELECT * FROM vPrintPaperContent"), 3);
            Assert.Equal("Câu 3: Q\rA. <3>\rB. <1>\rC. <4>\rD. <2>\r\r", doc.Content.Text);
            Assert.Equal(new[] { "Q3_1=1", "Q3_1=2", "Q3_1=3", "Q3_1=4" }, Controls(doc));
        }

        [Fact]
        public void GroupQuestionNumbersItsTokensAndChildren()
        {
            Bank(Group);
            PrintCommon.M_PrintExamQuest(doc, Row("SELECT * FROM Question WHERE NoOfChildren = 2"), 5, false, 2);
            // Taken from the bank rather than a paper, the children keep their own answer order
            // (x1 before x2); the second child, whose text is only its tag, shares its line with
            // its answers.
            Assert.Equal("\rCâu 5 và 6 (5-6):\rCâu 5:  X?\rA. x1\tB. x2\rCâu 6: \tA. y1\tB. y2\r\r", doc.Content.Text);
        }

        [Fact]
        public void GroupQuestionForWebTakesItsChildrenFromThePaper()
        {
            Bank(Group);
            PrintCommon.M_PrintForWeb(doc, Row("SELECT * FROM vPrintPaperContent WHERE NoOfChildren = 2"), 5);
            // On the paper the first child's answers come 2, 1, so x2 prints first; its controls
            // are Q5_3 and the second child's are Q6_4, from OrderNo 3 and 4.
            Assert.Equal("\rCâu 5 và 6 (5-6):\rCâu 5:  X?\rA. x2\rB. x1\rCâu 6: \rA. y1\rB. y2\r\r", doc.Content.Text);
            Assert.Equal(new[] { "Q5_3=1", "Q5_3=2", "Q6_4=1", "Q6_4=2" }, Controls(doc));
        }

        [Fact]
        public void QuestionInfoSheetListsTheAttributes()
        {
            // The code prints upper-cased, f_phanban 2 as "Không phân ban", TheAnswer 2 as "B",
            // InputDate as day/month/year the way DateToStr writes it, and the answers with SwapYN
            // set as "A,C".
            Bank("INSERT INTO Subject VALUES ('650000000000000000000001', 'Toán'); INSERT INTO Question (QuestionID, SubjectID, QuestionNbr, f_phanban, NoOfAnswers, TheAnswer, Answer1SwapYN, Answer3SwapYN, InputDate) "
                + "VALUES ('6500000000000000000000a1', '650000000000000000000001', 't01', 2, 4, 2, 1, 1, '2024-03-05');");
            PrintCommon.S_PrintQuestionInfo(doc, new ObjectId("6500000000000000000000a1"));
            Table table = doc.Tables[1];
            Assert.Equal(new[] { "T01", "Toán", "Không phân ban", "B", "05/03/2024", "A,C" },
                new[] { CellText(table, 1, 2), CellText(table, 3, 2), CellText(table, 5, 2), CellText(table, 8, 2), CellText(table, 10, 2), CellText(table, 15, 2) });
            // The values in rows 3 and 5 are both bold, which is what a sum of 2 checks.
            Assert.Equal(2, table.Cell(3, 2).Range.Font.Bold + table.Cell(5, 2).Range.Font.Bold);
        }

        [Fact]
        public void GroupInfoSheetHasARowPerChild()
        {
            // ChildSwapYN on the second child shows as "x" in its third column; the child rows of
            // the second table start at row 3.
            Bank(Group + "UPDATE Question SET ChildSwapYN = 1 WHERE ChildOrderNo = 2;");
            PrintCommon.M_PrintQuestionInfo(doc, new ObjectId("6500000000000000000000b0"));
            Table children = doc.Tables[2];
            Assert.Equal(new[] { "1", "A", "", "2", "B", "x" },
                new[] { CellText(children, 3, 1), CellText(children, 3, 2), CellText(children, 3, 3), CellText(children, 4, 1), CellText(children, 4, 2), CellText(children, 4, 3) });
            // A child without a stored answer leaves its cell empty.
            Run("UPDATE Question SET TheAnswer = NULL WHERE ChildOrderNo = 2");
            doc = new Document();
            PrintCommon.M_PrintQuestionInfo(doc, new ObjectId("6500000000000000000000b0"));
            Assert.Equal("", CellText(doc.Tables[2], 4, 2));
        }

        [Fact]
        public void AnswerGridIsSizedToTheLongestAnswer()
        {
            // The 451.3 pt between the margins (595.3 - 72 - 72), split four ways, is 112.825;
            // five answers in four columns take two rows.
            int cols = 0, rows = 0;
            float width = 0;
            PrintCommon.AnswerLayout(595.3f, 72, 72, 0, 100, 5, ref cols, ref rows, ref width);
            Assert.Equal(new[] { 4, 2 }, new[] { cols, rows });
            Assert.Equal(112.825f, width, 3);
            Table table = PrintCommon.GetAnswerLayout(doc, 2, 100, 50);
            Assert.Equal(new[] { 50f, 225.65f }, table.Columns.Select(c => c.Width));
            PrintCommon.AnswerLayoutFormat(table, 100, 0);
            // 72 / 2.54 is one centimetre in points, as CentimetersToPoints converts, and it is
            // added to the first column only.
            Assert.Equal(new[] { 100 + 72 / 2.54f, 100 }, table.Columns.Select(c => c.Width));
            Range range = doc.Content;
            range.Text = "(<2>) ";
            Assert.Equal(55f, PrintCommon.CutHead(range, "(<2>)"));
            Assert.Equal(0f, PrintCommon.CutHead(range, " "));
        }

        [Fact]
        public void BreaksAndIndents()
        {
            PrintCommon.NewLine(doc, 8);
            PrintCommon.NewPage(doc);
            Assert.Equal("\r\f\r", doc.Content.Text);
            Assert.Equal(8, doc.Paragraphs.Last.Range.Font.Size);
            PrintCommon.FormatParagraph(doc.Content, 1, 2);
            // Two centimetres in points is 2 * 72 / 2.54, about 56.69; one centimetre is about
            // 28.35.
            Assert.Equal(new[] { 2 * 72 / 2.54f, 0, 72 / 2.54f, 2 * 72 / 2.54f },
                new[] { doc.Paragraphs[1].Format.FirstLineIndent, doc.Paragraphs[1].Format.LeftIndent, doc.Paragraphs[2].Format.FirstLineIndent, doc.Paragraphs[2].Format.LeftIndent });
        }

        [Fact]
        public void TokensAreReplacedInsideTheRangeOnly()
        {
            doc.Content.Text = "[<2>] {<1>} {<3>} (<1>)\r[<1>]";
            Range range = doc.Paragraphs[1].Range;
            // Each token's number n becomes 5 + n - 1: [<2>] is 6, {<1>} is 5 and {<3>} is 7; the
            // "[<1>]" in the second paragraph lies outside the range and stays.
            PrintCommon.ReplaceToken(range, 5, 3);
            PrintCommon.FindAndReplaceTextInDocument(range, "(<1>)", "");
            Assert.Equal("6 5 7 \r[<1>]\r", doc.Content.Text);
            // Removing "(<1>)" leaves the space before it, and the live range shrinks with each
            // replacement, so it covers just the new first paragraph.
            Assert.Equal("6 5 7 \r", range.Text);
        }

        [Fact]
        public void NumberingFollowsPrintNbr()
        {
            Bank(Quest + Group + "INSERT INTO Question (QuestionID, QuestionNbr, Question, ChildYN, ChildOrderNo, NoOfAnswers, MaxAnswerLen, Answer1) VALUES ('6500000000000000000000c1', 'c1', '(<1>) C', 1, 1, 1, 40, 'a');");
            DataRow quest = Row("SELECT * FROM Question WHERE QuestionNbr = 't01'"), child = Row("SELECT * FROM Question WHERE QuestionNbr = 'c1'");
            // printNbr 0 prints no number, 1 prints the number and the upper-cased code, 2 prints
            // the number alone, and number 0 with printNbr 2 prints the code alone.
            Assert.StartsWith("Q\r", Print(quest, 3, 0));
            Assert.StartsWith("Câu 3 (T01): Q\r", Print(quest, 3, 1));
            Assert.StartsWith("Câu 3: Q\r", Print(quest, 3, 2));
            Assert.StartsWith("T01: Q\r", Print(quest, 0, 2));
            Assert.StartsWith("Câu 3:  C\r", Print(child, 3, 0));
            // A group's code header is bold; its text after it is not.
            doc = new Document();
            PrintCommon.M_PrintExamQuest(doc, Row("SELECT * FROM Question WHERE NoOfChildren = 2"), 5, false, 1);
            Assert.StartsWith("\rG1[2]\rCâu 5 và 6 (5-6):\rCâu 5:", doc.Content.Text);
            Assert.Equal(new[] { 1, 0 }, new[] { At("G1", 2).Font.Bold, At("và", 2).Font.Bold });
            // Unnumbered, a group on a paper takes its children of the same subject from the bank.
            Run("UPDATE Question SET SubjectID = '650000000000000000000001'");
            doc = new Document();
            PrintCommon.M_PrintExamQuest(doc, Row("SELECT * FROM vPrintPaperContent WHERE NoOfChildren = 2"), 5, false, 0);
            Assert.Equal("\rCâu 5 và 6 (5-6):\rCâu 5:  X?\rA. x1\tB. x2\rCâu 6: \tA. y1\tB. y2\r\r", doc.Content.Text);
        }

        [Fact]
        public void AnswersFollowThePaperOrderOrFallBackToTheirOwn()
        {
            Bank(Quest + OnPaper + "INSERT INTO PaperContent (PaperID, QuestionID, OrderNo) VALUES ('650000000000000000000f02', '6500000000000000000000a1', 1);");
            DataRow onPaper = Row("SELECT * FROM vPrintPaperContent WHERE a1 = 3"), inBank = Row("SELECT * FROM Question");
            // The paper's order applies only to a row from the view that has a1 set, printed at
            // printNbr 2; without a1, at printNbr 0 or for a bank row, each answer keeps its own
            // place.
            Assert.EndsWith("A. <3>\tB. <1>\tC. <4>\tD. <2>\r\r", Print(onPaper, 1, 2));
            Assert.EndsWith("A. <1>\tB. <2>\tC. <3>\tD. <4>\r\r", Print(Row("SELECT * FROM vPrintPaperContent WHERE a1 IS NULL"), 1, 2));
            Assert.EndsWith("A. <1>\tB. <2>\tC. <3>\tD. <4>\r\r", Print(onPaper, 1, 0));
            Assert.EndsWith("A. <1>\tB. <2>\tC. <3>\tD. <4>\r\r", Print(inBank, 1, 2));
        }

        [Fact]
        public void AnswerLayouts()
        {
            // SkipAnswersYN on e1 prints no choices; its TheAnswer 3 gives "C".
            Bank(Quest + Tag + "INSERT INTO Question (QuestionID, QuestionNbr, Question, SkipAnswersYN, TheAnswer) VALUES ('6500000000000000000000a2', 'e1', 'E', 1, 3);");
            // A question whose text is only its tag: the number and the answers share one line.
            Assert.Equal("Câu 6: \tA. <1>\tB. <2>\r\r", Print(Row("SELECT * FROM Question WHERE QuestionNbr = 'c2'"), 6, 2));
            Assert.Equal(1, At("Câu 6:", 6).Font.Bold);
            // Four answers that fit three columns are set 2 by 2.
            Run("UPDATE Question SET MaxAnswerLen = 130");
            Assert.Equal("Câu 1: Q\rA. <1>\tB. <2>\rC. <3>\tD. <4>\r\r", Print(Row("SELECT * FROM Question WHERE QuestionNbr = 't01'"), 1, 2));
            // Without printed choices only the answer letter follows, underlined.
            Assert.Equal("Câu 2: E\r\rĐáp án: C\r", Print(Row("SELECT * FROM Question WHERE QuestionNbr = 'e1'"), 2, 2));
            Assert.Equal(WdUnderline.wdUnderlineDouble, At("C\r", 1).Font.Underline);
        }

        /// <summary>Prints in a program of its own, whose config file sets AnswerTable to 1.</summary>
        public class TablePrinter : MarshalByRefObject
        {
            /// <summary>
            /// Static fields belong to each AppDomain, so this Bank sets the second domain's
            /// connection, and a new test instance prints there with its own document.
            /// </summary>
            public string Print(string rows, int questNo)
            {
                Bank(rows);
                return new PrintCommonTests().Print(Row("SELECT * FROM Question"), questNo, 2);
            }
        }

        [Fact]
        public void AnswerTableSettingKeepsTheGridUnlessTheNumberSharesItsLine()
        {
            // The file goes to the working directory; the domain's ApplicationBase stays the test
            // directory, so it loads the same assemblies.
            File.WriteAllText("AnswerTable.config", "<configuration><appSettings><add key=\"AnswerTable\" value=\"1\" /></appSettings></configuration>");
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.GetFullPath("AnswerTable.config") };
            AppDomain program = AppDomain.CreateDomain("AnswerTable", null, setup);
            try
            {
                // TablePrinter derives from MarshalByRefObject, so this is a proxy, and each Print
                // runs in the other domain and returns its string by value.
                var printer = (TablePrinter)program.CreateInstanceAndUnwrap(typeof(TablePrinter).Assembly.FullName, typeof(TablePrinter).FullName);
                // With the setting on, the four answers fill table cells that each end in '\a',
                // while a number that shares its line with the answers keeps tabs.
                Assert.Equal("Câu 1: Q\rA. <1>\aB. <2>\aC. <3>\aD. <4>\a\r", printer.Print(Quest, 1));
                Assert.Equal("Câu 6: \tA. <1>\tB. <2>\r\r", printer.Print(Tag, 6));
            }
            finally { AppDomain.Unload(program); }
        }
    }
}
