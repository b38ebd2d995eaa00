/*
 * Lays out exam questions from database rows into a Word document through Office Interop,
 * appending each piece at the end of the document. The single-answer printers write the numbered
 * question text, then place the answers in a borderless table whose grid comes from answerLayout,
 * and may flatten that table to tab-separated text. The grouped printer writes a parent text,
 * fills its number tokens, then prints each child row through the single-answer printers. NewLine,
 * FormatParagraph and findAndReplaceTextInDocument are the shared steps. The question-info
 * printers build fixed label/value tables from question attribute rows.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using LiteDB;
using McBank.Common;
using McBank.Question;
using McBank.WordApp;
using System.Reflection;

namespace McBank.Print
{
    /// <summary>
    /// Static helpers only; each public member forwards to a private lower-case twin, or does the
    /// work itself, and all output goes after the document's current last paragraph.
    /// </summary>
    class PrintCommon
    {
        public static void PrintGroup(Document oDoc, ObjectId paper, string group) { printGroup(oDoc, paper, group); }
        /// <summary>
        /// Loads the stored Content of one paper group through DbConnect.ReadImage and appends it
        /// on a fresh paragraph; a failure while writing it is swallowed, so a missing group leaves
        /// only the empty paragraph.
        /// </summary>
        static void printGroup(Document oDoc, ObjectId paper, string group)
        {
            // The read runs outside the try block, so an error raised by ReadImage itself still
            // reaches the caller.
            object o = DbConnect.ReadImage("SELECT Content FROM SamplePaperGroup Where PaperID=@0 And GroupNo=@1", "Content", McBank.TreeHelper.ToolTipProvider.conn, paper, group);
            try
            {
                NewLine(oDoc);
                oDoc.Paragraphs.Last.Range.ToWord(o);         
            }
            catch { }
        }
        public static float CutHead(Range range, string smarttag) { return cutHead(range, smarttag); }
        /// <summary>
        /// Returns 55 when the range holds nothing but the given tag and whitespace, or when
        /// reading its text throws, and 0 otherwise; callers treat a non-zero result as the width
        /// of an extra first column for the question number.
        /// </summary>
        static float cutHead(Range range, string smarttag)
        {
            try
            {
                // With smarttag " " every space is removed first, so a question body of only
                // spaces and line breaks counts as empty.
                if (range.Text.Replace(smarttag, "").Trim() == "") return 55f;
            }
            catch { return 55f; }
            return 0;
        }
        public static void S_PrintExamQuest(Document oDoc, DataRow quest, int questNo, bool answer, int printNbr) { s_PrintExamQuest(oDoc, quest, questNo, answer, printNbr); }
        /// <summary>
        /// Writes one multiple-choice question: number label, question body, then the answers in a
        /// grid sized by AnswerLayout; a question whose body is empty gets its number in the first
        /// table column so number and answers share one row. Questions flagged SkipAnswersYN get no
        /// answer grid, only an optional answer line when answer is true.
        /// </summary>
        static void s_PrintExamQuest(Document oDoc, DataRow quest, int questNo, bool answer, int printNbr)
        {
            
            float leftIndent = oDoc.Application.CentimetersToPoints(PublicVars.AnswerLeftIndent);
            // Example: prefix "Q" and questNo 3 give "Q3: "; questNo 0 gives "Q: " before the
            // branches below refine it.
            string questNoStr = PublicVars.CurPaperInfo.QuestNoPrefix + (questNo > 0 ? questNo.AsString() : "") + ": ";
            // printNbr 0 hides the number of a standalone question; printNbr 1 appends the stored
            // QuestionNbr, so "Q3: " becomes "Q3(ABC1): "; a child or any question with questNo 0
            // falls through to the QuestionNbr-only label.
            if (printNbr == 0 && quest["ChildYN"].AsString() != "True")
                questNoStr = "";
            else if (printNbr == 1 && quest["ChildYN"].AsString() != "True")
                questNoStr = questNoStr.Replace(":", "") + "(" + quest["QuestionNbr"].AsString().UpperCase() + "): ";
            else if (questNo <= 0)
                questNoStr = quest["QuestionNbr"].AsString().UpperCase() + ": ";
            // Reuses the last paragraph when it is blank, so consecutive questions do not leave
            // empty paragraphs between them.
            Range range = oDoc.Paragraphs.Last.Range;
            if (range.Text.Trim() != "")
            {
                NewLine(oDoc);
                range = oDoc.Paragraphs.Last.Range;
            }
            range.Paragraphs.SpaceBefore = PublicVars.SpaceBeforeSQuestion;
            range.ToWord(quest["Question"]);
            // ToWord can add paragraphs, so the range is stretched to the document end to cover
            // all of the inserted question before formatting it.
            range.End = range.Document.Content.End;
            range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
            // Child questions carry a "(<n>)" tag for their order number; it is removed from the
            // text here, and CutHead below is given the same tag to test whether anything else is
            // left.
            if (quest["ChildYN"].AsString() == "True") FindAndReplaceTextInDocument(range, "(<" + quest["ChildOrderNo"].AsString() + ">)", "");
            float answerSpace = 0;
            if (quest["SkipAnswersYN"].AsString() != "True")
            {
                // answerSpace stays 0 for SkipAnswersYN questions, since they never get an answer
                // grid.
                if (quest["ChildYN"].AsString() == "True")
                    answerSpace = CutHead(range, "(<" + quest["ChildOrderNo"].AsString() + ">)");
                else answerSpace = CutHead(range, " ");
            }
            // A non-empty body is closed with a paragraph mark so the answers start on their own
            // line; an empty body is left open so the answer table takes its place.
            if (range.Text.Trim() != "") range.InsertAfter("\r");
            range.InsertBefore(questNoStr);
            FormatParagraph(range, PublicVars.AnswerLeftIndent, 0);
            // The range shrinks to the label minus its trailing space, e.g. "Q3: " (4 characters)
            // leaves "Q3:", which alone gets the bold number formatting.
            range.End = range.Start + questNoStr.Length - 1;
            range.Select();
            if (PublicVars.QuestNoColor == "1") range.Font.Color = WdColor.wdColorBlue;
            range.Font.Size = WordApp.WordControl.WordFontSize;
            range.Font.Italic = 0;
            range.Font.Underline = WdUnderline.wdUnderlineNone;
            range.Font.Bold = 1;
            range.Font.Name = "Times New Roman";
            // TheAnswer is parsed with 0 as fallback; 0 never equals a loop index starting at 1,
            // so no answer is highlighted.
            int ans = StringFunctions.ParseInt(quest["TheAnswer"], 0);
            // Questions without printed answers end here; with answer set, a separate line shows
            // the correct answer label.
            if (quest["SkipAnswersYN"].AsString() == "True")
            {
                if (answer)
                {
                    NewLine(oDoc);
                    range = oDoc.Paragraphs.Last.Range;
                    range.Text = "Đáp án: " + AnswerHelper.ChangeToABC(ans);
                    // Narrows the range to one character two positions before its end, which gets
                    // the red colour and double underline.
                    range.SetRange(range.End - 2, range.End - 1);
                    if (PublicVars.QuestNoColor == "1") range.Font.Color = WdColor.wdColorRed;
                    range.Font.Underline = WdUnderline.wdUnderlineDouble;
                }
                return;
            }
            // MaxAnswerLen is handed to AnswerLayout as the per-column width, so it decides how
            // many answers fit on one row.
            int totAns = StringFunctions.ParseInt(quest["NoOfAnswers"], 0);
            int anslen = StringFunctions.ParseInt(quest["MaxAnswerLen"], 0);
            
            int rows = 1;
            int cols = totAns;
            float cWidth = 0.0F;

            // The usable width is also reduced by answerSpace plus the left indent, so the number
            // column and indent are paid for before the answer columns are sized.
            AnswerLayout(oDoc.PageSetup.PageWidth,
                oDoc.PageSetup.LeftMargin,
                oDoc.PageSetup.RightMargin,
                answerSpace + leftIndent, anslen, totAns,
                ref cols, ref rows, ref cWidth);

            range = oDoc.Paragraphs.Last.Range;
            // Without a number column the table needs its own paragraph; with one, the open
            // question paragraph is used.
            if (answerSpace == 0 && range.Text.Trim() != "")
            {
                NewLine(oDoc);
                range = oDoc.Paragraphs.Last.Range;
            }
            range.Paragraphs[1].SpaceBefore = 0;
            Table ansTable;
            object oMissing = null;
            object behavior = WdAutoFitBehavior.wdAutoFitWindow;
            // One extra column is added when answerSpace is set; ansColStart below shifts every
            // answer one column to the right to skip it.
            if (answerSpace == 0)
                ansTable = range.Tables.Add(range.Paragraphs.Last.Range, rows, cols, ref oMissing, ref behavior);
            else
                ansTable = range.Tables.Add(range.Paragraphs.Last.Range, rows, cols + 1, ref oMissing, ref behavior);

            // Column 1 gets answerSpace as its width when non-zero, otherwise all columns get
            // cWidth.
            AnswerLayoutFormat(ansTable, cWidth, answerSpace);
            Range cell;
            int addRow = 0;
            int addCol = 0;
            int ansColStart = 0;
            // Fills the number column with the label and gives it the same bold, size and colour
            // as the label written above.
            if (answerSpace > 0)
            {
                cell = ansTable.Cell(1, 1).Range;
                ansTable.Cell(1, 1).LeftPadding = 0;
                ansTable.Cell(1, 1).RightPadding = 0;
                ansTable.Cell(1, 1).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                cell.Text = questNoStr;
                cell.Select();
                if (PublicVars.QuestNoColor == "1") cell.Font.Color = WdColor.wdColorBlue;
                cell.Font.Size = WordApp.WordControl.WordFontSize;
                cell.Font.Italic = 0;
                cell.Font.Underline = WdUnderline.wdUnderlineNone;
                cell.Font.Bold = 1;
                ansColStart = 1;
            }
            int[] ansPos;
            // With printNbr non-zero the stored a1..a5 fields give a display order; if any of them
            // cannot be converted the natural order 1..5 is used instead.
            if (printNbr != 0)
            {
                try
                {
                    ansPos = new int[] { Convert.ToInt32(quest["a1"]), Convert.ToInt32(quest["a2"]), Convert.ToInt32(quest["a3"]), Convert.ToInt32(quest["a4"]), Convert.ToInt32(quest["a5"]) };
                }
                catch
                {
                    ansPos = new int[] { 1, 2, 3, 4, 5 };
                }
            }
            else
            {
                ansPos = new int[] { 1, 2, 3, 4, 5 };
            }
            // Answers fill the grid row by row: with cols 2, answer 1 goes to (1,1), answer 2 to
            // (1,2) because 2 % 2 == 0, and answer 3 to (2,1).
            for (int i = 1; i <= totAns; i++)
            {
                if (i % cols == 0)
                {
                    addRow = i / cols;
                    addCol = cols;
                }
                else
                {
                    addRow = i / cols + 1;
                    addCol = i % cols;
                }
                ansTable.Cell(addRow, addCol + ansColStart).LeftPadding = 0;
                ansTable.Cell(addRow, addCol + ansColStart).RightPadding = 0;
                ansTable.Cell(addRow, addCol + ansColStart).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                cell = ansTable.Cell(addRow, addCol + ansColStart).Range;
                // Display position i shows the stored answer ansPos[i-1]; e.g. with a1..a5 =
                // 3,1,2,4,5 the first cell shows Answer3.
                cell.ToWord(quest["Answer" + ansPos[i - 1].AsString()]);
                // Dropping the end-of-cell marker keeps the inserted label and later formatting
                // inside the cell text.
                cell.End--;
                cell.InsertBefore(AnswerHelper.ChangeToABC(i) + ". ");
                // Covers the first three characters, which hold the inserted label and ". " when
                // ChangeToABC returns one character.
                cell.End = cell.Start + 3;
                cell.Select();
                cell.Underline = WdUnderline.wdUnderlineNone;
                if (PublicVars.QuestABColor == "1") cell.Font.Color = WdColor.wdColorLightBlue;
                cell.Font.Bold = 1;
                cell.Font.Size = WordApp.WordControl.WordFontSize;
                // The highlight compares TheAnswer with the display position i, not with the
                // stored answer number.
                if (answer && i == ans) { cell.Underline = WdUnderline.wdUnderlineDouble; cell.Font.Color = WdColor.wdColorRed; }
            }
            // The table is flattened to tab-separated text unless the AnswerTable setting is "1";
            // a table with a number column is always flattened, and the resulting text gets the
            // question spacing back.
            if (Config.ReadStrSetting("AnswerTable") != "1" || answerSpace > 0)
            {
                object separator = WdTableFieldSeparator.wdSeparateByTabs;
                object oMissing2 = null;
                range = ansTable.ConvertToText(ref separator, ref oMissing2);
                if (answerSpace > 0) range.Paragraphs.SpaceBefore = PublicVars.SpaceBeforeSQuestion;
            }
            // When the table is kept, range still points at the paragraph chosen before the table
            // was added.
            if (answerSpace == 0)
                range.Paragraphs.FirstLineIndent = leftIndent;
        }
        /// <summary>
        /// Prints a question for an online form: each answer gets its own table row with an HTML
        /// option button. Unlike the exam version, a null or missing a1..a5 throws here instead of
        /// falling back.
        /// </summary>
        public static void S_PrintWeb(Document oDoc, DataRow quest, int questNo)
        {
            float leftIndent = oDoc.Application.CentimetersToPoints(PublicVars.AnswerLeftIndent);
            // The number is always printed here; there is no printNbr switch as in the exam
            // version.
            string questNoStr = PublicVars.CurPaperInfo.QuestNoPrefix + questNo.AsString() + ": ";

            Range range = oDoc.Paragraphs.Last.Range;
            range.Paragraphs.SpaceBefore = PublicVars.SpaceBeforeSQuestion;
            range.ToWord(quest["Question"]);
            range.End = range.Document.Content.End;
            range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
            // Same tag removal and empty-body test as the exam version, reduced to a yes/no flag.
            if (quest["ChildYN"].AsString() == "True") FindAndReplaceTextInDocument(range, "(<" + quest["ChildOrderNo"].AsString() + ">)", "");
            bool answerSpace = false;
            if (quest["SkipAnswersYN"].AsString() != "True")
            {
                if (quest["ChildYN"].AsString() == "True")
                    answerSpace = CutHead(range, "(<" + quest["ChildOrderNo"].AsString() + ">)") > 0;
                else answerSpace = CutHead(range, " ") > 0;
            }
            if (range.Text.Trim() != "") range.InsertAfter("\r");
            range.InsertBefore(questNoStr);
            FormatParagraph(range, PublicVars.AnswerLeftIndent, 0);
            range.End = range.Start + questNoStr.Length - 1;
            range.Select();
            if (PublicVars.QuestNoColor == "1") range.Font.Color = WdColor.wdColorBlue;
            range.Font.Size = WordApp.WordControl.WordFontSize;
            range.Font.Italic = 0;
            range.Font.Underline = WdUnderline.wdUnderlineNone;
            range.Font.Bold = 1;
            range.Font.Name = "Times New Roman";
            int totAns = Convert.ToInt32(quest["NoOfAnswers"]);
            // When the body was empty and left open, a new paragraph is started so the answer
            // table does not replace the number line.
            if (answerSpace) NewLine(oDoc);
            range = oDoc.Paragraphs.Last.Range;
            range.Paragraphs[1].SpaceBefore = 0;
            Table ansTable;
            object oMissing = null;
            // One column, one row per answer, sized to content rather than to the page.
            object behavior = WdAutoFitBehavior.wdAutoFitContent;
            int rows = totAns;
            int cols = 1;
            ansTable = range.Tables.Add(range.Paragraphs.Last.Range, rows, cols, ref oMissing, ref behavior);
            int[] ansPos = new int[] { Convert.ToInt32(quest["a1"]), Convert.ToInt32(quest["a2"]), Convert.ToInt32(quest["a3"]), Convert.ToInt32(quest["a4"]), Convert.ToInt32(quest["a5"]) };
            Range cell;
            object classType = "Forms.HTML:Option.1";            
            object anchor;
            for (int i = 1; i <= totAns; i++)
            {
                ansTable.Cell(i, 1).LeftPadding = 0;
                ansTable.Cell(i, 1).RightPadding = 0;
                ansTable.Cell(i, 1).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;                
                cell = ansTable.Cell(i, 1).Range;
                // Collapsing to the cell start makes ToWord and InsertBefore place text at the
                // front of the empty cell.
                cell.End = cell.Start;
                if (quest["SkipAnswersYN"].AsString() != "True")
                    cell.ToWord(quest["Answer" + ansPos[i - 1].AsString()]);
                cell.InsertBefore(AnswerHelper.ChangeToABC(i) + ". ");
                cell.End = cell.Start + 3;
                cell.Select();
                cell.Underline = WdUnderline.wdUnderlineNone;
                if (PublicVars.QuestABColor == "1") cell.Font.Color = WdColor.wdColorLightBlue;
                cell.Font.Bold = 1;
                cell.Font.Size = WordApp.WordControl.WordFontSize;
                // The cell range is taken again because the one above was narrowed to the label;
                // the option button is anchored on the whole cell.
                cell = ansTable.Cell(i, 1).Range;
                anchor = cell;
                object optionButton = cell.InlineShapes.AddOLEControl(ref classType, ref anchor).OLEFormat.Object;
                // All buttons of one question share the HTMLName "Q{questNo}_{orderno}", which
                // makes them one choice group in the HTML form.
                optionButton.GetType().InvokeMember("HTMLName", BindingFlags.SetProperty, null, optionButton, new object[] { "Q" + questNo.AsString() + "_" + quest["orderno"].AsString() });
                // Each button's value is its display position, so a submitted form reports the
                // position, not the stored answer number.
                optionButton.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, optionButton, new object[] { i.AsString() });
            }
            // Flattening follows only the AnswerTable setting here; the first-line indent below is
            // applied either way.
            if (Config.ReadStrSetting("AnswerTable") != "1")
            {
                object separator = WdTableFieldSeparator.wdSeparateByTabs;
                object oMissing2 = null;
                range = ansTable.ConvertToText(ref separator, ref oMissing2);
            }
            range.Paragraphs.FirstLineIndent = leftIndent;
        }

        public static void ReplaceToken(Range range, int start, int count) { replaceToken(range, start, count); }
        /// <summary>
        /// Fills number tokens in a group text: "[&lt;i&gt;]" becomes start+i-1 for i from 1 to
        /// count, "{&lt;1&gt;}" becomes start and "{&lt;count&gt;}" becomes the last number.
        /// Example start 5, count 3: [&lt;1&gt;]→5, [&lt;2&gt;]→6, [&lt;3&gt;]→7, {&lt;1&gt;}→5,
        /// {&lt;3&gt;}→7.
        /// </summary>
        static void replaceToken(Range range, int start, int count)
        {
            string textFind, textReplace;
            for (int i = 1; i <= count; i++)
            {
                textFind = "[<" + i.AsString() + ">]";
                textReplace = (start + i - 1).AsString();
                FindAndReplaceTextInDocument(range, textFind, textReplace);
            }
            // The range tokens are replaced after the per-item ones; with count 1 both "{<1>}"
            // passes replace with the same value.
            textFind = "{<1>}";
            textReplace = start.AsString();
            FindAndReplaceTextInDocument(range, textFind, textReplace);
            textFind = "{<" + count.AsString() + ">}";
            textReplace = (start + count - 1).AsString();
            FindAndReplaceTextInDocument(range, textFind, textReplace);
        }
        public static void M_PrintExamQuest(Document oDoc, DataRow quest, int questNo, bool answer, int printNbr)
        {
            m_PrintExamQuest(oDoc, quest, questNo, answer, printNbr, false);
        }

        public static void M_PrintForWeb(Document oDoc, DataRow quest, int questNo)
        {            
            m_PrintExamQuest(oDoc, quest, questNo, false, 0, true);            
        }

        /// <summary>
        /// Prints a parent question and its children: an optional header, the parent text with
        /// filled number tokens, then every child row through the single-answer printers with
        /// consecutive numbers from questNo.
        /// </summary>
        static void m_PrintExamQuest(Document oDoc, DataRow quest, int questNo, bool answer, int printNbr, bool forWeb)
        {
            NewLine(oDoc);
            Range range = oDoc.Paragraphs.Last.Range;            
            // printNbr 1 adds a blue bold header made of QuestionNbr and the child count in
            // brackets.
            if (printNbr == 1)
            {
                range.Select();
                range.Font.Color = WdColor.wdColorBlue;
                range.Font.Bold = 1;
                range.Text = quest["QuestionNbr"].AsString().UpperCase() + "[" + quest["NoOfChildren"].AsString() + "]";
                NewLine(oDoc);
            }
            
            range = oDoc.Paragraphs.Last.Range;
            range.ToWord(quest["Question"]);
            FormatParagraph(range, PublicVars.AnswerLeftIndent, 0);
            range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
            // Tokens are filled only for numbered printing; with questNo 0 they stay in the text.
            if (questNo > 0)
                ReplaceToken(range, questNo, Convert.ToInt32(quest["NoOfChildren"]));
            // paper stays ObjectId.Empty when the row has no usable PaperID, since any conversion
            // error is swallowed.
            ObjectId paper = ObjectId.Empty;
            try
            {
                paper = PubFuncs.GetID(quest["PaperID"]);
            }
            catch { }
            DataTable childData;
            // Children come from the paper-content table (kept in its stored OrderNo) for web
            // output or numbered printing of a known paper; otherwise from Question by
            // ChildOrderNo.
            if (forWeb || (printNbr != 0 && paper != ObjectId.Empty))
                childData = DbConnect.Select("SELECT * FROM " + PublicVars.EPrintPaperContent + " WHERE QuestionID in (Select QuestionID From Question Where ParentID=@1) And PaperID=@2 ORDER BY OrderNo ASC", PublicVars.CurPaperInfo.ID, quest["QuestionID"], paper);
            else
            {
                string sqlSubj = "";
                // The subject filter is added only when a paper id was found.
                if (paper != ObjectId.Empty)
                    sqlSubj = " And SubjectID=@1";
                childData = DbConnect.Select("Select * From Question Where ParentID=@0 " + sqlSubj + " Order By ChildOrderNo", McBank.TreeHelper.ToolTipProvider.conn, quest["QuestionID"], quest["SubjectID"]);
            }
            NewLine(oDoc);
            for (int i = 0; i < childData.Rows.Count; i++)
            {
                // Children are numbered questNo, questNo+1, …; questNo 0 keeps every child at 0,
                // which makes the child printers label them by QuestionNbr.
                int childQuestNo = questNo == 0 ? 0 : questNo + i;
                if (!forWeb)
                    S_PrintExamQuest(oDoc, childData.Rows[i], childQuestNo, answer, printNbr);
                else
                    S_PrintWeb(oDoc, childData.Rows[i], childQuestNo);
                // Skip-answer children return before adding an answer grid, so an extra paragraph
                // keeps the next child apart.
                if (childData.Rows[i]["SkipAnswersYN"].AsString() == "True")
                    NewLine(oDoc);
            }
        }

        public static void FormatParagraph(Range range, float firstLine, float body) { formatParagraph(range, firstLine, body); }
        /// <summary>
        /// The first paragraph gets a first-line indent of body and no left indent; each later
        /// paragraph gets firstLine as first-line indent and body as left indent, both converted
        /// from centimetres. Called with (AnswerLeftIndent, 0), only lines after the first are
        /// indented.
        /// </summary>
        static void formatParagraph(Range range, float firstLine, float body)
        {
            for (int i = 1; i <= range.Paragraphs.Count; i++)
            {
                if (i != 1)
                {
                    range.Paragraphs[i].Format.FirstLineIndent = range.Document.Application.CentimetersToPoints(firstLine);
                    range.Paragraphs[i].Format.LeftIndent = range.Document.Application.CentimetersToPoints(body);
                }
                else
                {
                    range.Paragraphs[i].Format.FirstLineIndent = range.Document.Application.CentimetersToPoints(body);
                    range.Paragraphs[i].Format.LeftIndent = 0;
                }
            }
        }
        public static Table GetAnswerLayout(Document oDoc, int NoOfAns, int MaxAnsLen, float Col1Width) { return getAnswerLayout(oDoc, NoOfAns, MaxAnsLen, Col1Width); }
        /// <summary>
        /// Builds the grid through the three-argument overload, then widens column 1 to Col1Width
        /// when that is positive.
        /// </summary>
        static Table getAnswerLayout(Document oDoc, int NoOfAns, int MaxAnsLen, float Col1Width)
        {
            Table ansTable = GetAnswerLayout(oDoc, NoOfAns, MaxAnsLen);
            if (Col1Width > 0)
                ansTable.Columns[1].Width = Col1Width;
            return ansTable;
        }
        public static Table GetAnswerLayout(Document oDoc, int NoOfAns, int MaxAnsLen) { return getAnswerLayout(oDoc, NoOfAns, MaxAnsLen); }
        /// <summary>
        /// Same grid rules as answerLayout but without an indent term; the table is added on a
        /// fresh paragraph with fixed widths and no borders.
        /// </summary>
        static Table getAnswerLayout(Document oDoc, int NoOfAns, int MaxAnsLen)
        {
            NewLine(oDoc);
            double PageWidth = oDoc.PageSetup.PageWidth - oDoc.PageSetup.LeftMargin - oDoc.PageSetup.RightMargin;
            // The usable width divided by MaxAnsLen gives the column count; a width smaller than
            // MaxAnsLen still yields one column.
            int cols = (int)Math.Floor(PageWidth / MaxAnsLen);
            if (cols == 0) cols = 1;
            int rows = 1;
            if (cols > NoOfAns)
            {
                cols = NoOfAns;
            }
            else
            {
                // Rows are rounded up, e.g. 5 answers in 2 columns need 3 rows.
                rows = NoOfAns / cols + (NoOfAns % cols > 0 ? 1 : 0);
                // Four answers never go three to a row: the grid becomes 2×2 instead of a 3+1
                // split.
                if (cols == 3 && NoOfAns == 4) { cols = 2; rows = 2; }
            }
            double colWidth = PageWidth / cols;

            Range range = oDoc.Paragraphs.Last.Range;
            object defaultBehavior = WdDefaultTableBehavior.wdWord9TableBehavior;
            object behavior = WdAutoFitBehavior.wdAutoFitFixed;
            Table ansTable = oDoc.Tables.Add(range, rows, cols, ref defaultBehavior, ref behavior);
            ansTable.Borders.Enable = 0;
            // Every column gets an equal share of the usable width.
            foreach (Column c in ansTable.Columns) c.Width = Convert.ToSingle(colWidth);
            return ansTable;
        }
        public static void AnswerLayout(float pWidth, float left, float right, float lIndent, int maxlen, int NoOfAns, ref int cols, ref int rows, ref float colWidth)
        { answerLayout(pWidth, left, right, lIndent, maxlen, NoOfAns, ref cols, ref rows, ref colWidth); }
        /// <summary>
        /// Computes cols, rows and colWidth for an answer grid without touching the document; the
        /// caller builds the table from them.
        /// </summary>
        static void answerLayout(float pWidth, float left, float right, float lIndent, int maxlen, int NoOfAns, ref int cols, ref int rows, ref float colWidth)
        {
            // Example: page 595, margins 72 each and indent 28 leave 423.
            float PageWidth = pWidth - left - right - lIndent;
            // With maxlen 100 that gives floor(4.23) = 4 columns; with maxlen 130 it gives 3.
            cols = (int)Math.Floor(PageWidth / maxlen);                        
            if (cols <= 0) cols = 1;
            rows = 1;
            // More columns than answers collapses to a single row of NoOfAns columns.
            if (cols > NoOfAns)
            {
                cols = NoOfAns;                
            }
            else
            {
                // Example: with 5 answers in 2 columns, rows is 5/2 + 1 = 3.
                rows = NoOfAns / cols + (NoOfAns % cols > 0 ? 1 : 0);
                if (cols == 3 && NoOfAns == 4) { cols = 2; rows = 2; }                
            }
            // Continuing the example with 4 columns and 4 answers: one row, colWidth 423 / 4 =
            // 105.75.
            colWidth = PageWidth / cols;
        }
        public static void AnswerLayoutFormat(Table oTable, float colWidth, float col1Width) { answerLayoutFormat(oTable, colWidth, col1Width); }
        /// <summary>
        /// Removes borders and applies the widths from answerLayout; with a number column, column 1
        /// takes col1Width and the rest colWidth.
        /// </summary>
        static void answerLayoutFormat(Table oTable, float colWidth, float col1Width)
        {
            oTable.Borders.Enable = 0;
            int startCol = 1;
            if (col1Width > 0)
            {
                oTable.Columns[1].Width = col1Width;
                startCol = 2;
            }
            for (int c = startCol; c <= oTable.Columns.Count; c++)
                oTable.Columns[c].Width = colWidth;
            // Without a number column, column 1 is widened by the answer indent, matching the
            // indent subtracted from the usable width.
            if (col1Width <= 0)
                oTable.Columns[1].Width += oTable.Application.CentimetersToPoints(PublicVars.AnswerLeftIndent);
        }
        /// <summary>
        /// Writes a label in column start and a value in the next column, then applies the given
        /// font to the value cell only.
        /// </summary>
        static void WriteCell(int row, Table table, string s1, string s2, Font font, int start)
        {
            table.Cell(row, start).Range.Text = s1;
            // A value of "0" is left unwritten, so zero counts and levels show as blank cells.
            if (s2 != "0") table.Cell(row, start + 1).Range.Text = s2;
            table.Cell(row, start + 1).Range.Font = font;
        }
        /// <summary>
        /// Prints the attributes of one question as a borderless 20-row, 4-column table of
        /// label/value pairs; nothing is written when vQuestionInfo has no row for the id.
        /// </summary>
        public static void S_PrintQuestionInfo(Document oDoc, ObjectId questId)
        {
            DataTable dtable = DbConnect.Select("Select * From vQuestionInfo Where QuestionID=@0", McBank.TreeHelper.ToolTipProvider.conn, questId);
            if (dtable.Rows.Count > 0)
            {
                DataRow qHead = dtable.Rows[0];
                // nRow advances after each written row; the extra increments leave rows 2 and 6
                // blank, and paired rows put a date in columns 1–2 and a person in columns 3–4.
                int nRow = 1;
                Range range = oDoc.Paragraphs.Last.Range;
                Font mLableFont = new Font();
                mLableFont.Name = "Times New Roman";
                mLableFont.Size = 12;
                mLableFont.Bold = 1;
                object defaultBehavior = WdDefaultTableBehavior.wdWord9TableBehavior;
                object behavior = WdAutoFitBehavior.wdAutoFitWindow;
                // Exactly 20 rows are created; the writes below end on row 20.
                var table = oDoc.Tables.Add(range, 20, 4, ref defaultBehavior, ref behavior);
                table.Borders.Enable = 0;
                table.Columns[1].Width = oDoc.Application.CentimetersToPoints(6f);
                table.Columns[2].Width = oDoc.Application.CentimetersToPoints(3f);
                table.Columns[3].Width = oDoc.Application.CentimetersToPoints(4f);
                table.Columns[4].Width = oDoc.Application.CentimetersToPoints(4.5f);
                WriteCell(nRow++, table, "Mã câu hỏi", qHead["QuestionNbr"].AsString().UpperCase(), mLableFont, 1);
                nRow++;
                WriteCell(nRow++, table, "Môn thi", qHead["SubjDescr"].AsString(), mLableFont, 1);
                WriteCell(nRow++, table, "Chuyên môn", "", mLableFont, 1);
                String sTmp;
                // f_phanban "1" and "2" map to their labels; any other value, null included,
                // prints the general label.
                if (qHead["f_phanban"].AsString() == "1")
                {
                    sTmp = "Phân ban";
                }
                else if (qHead["f_phanban"].AsString() == "2")
                {
                    sTmp = "Không phân ban";
                }
                else
                {
                    sTmp = "(Chung)";
                }
                WriteCell(nRow++, table, "Phân ban", sTmp, mLableFont, 1);
                nRow++;
                WriteCell(nRow++, table, "Loại hình tư duy", "", mLableFont, 1);
                table.Cell(nRow, 1).Range.Text = "Đáp án";
                // A null or non-positive TheAnswer prints an empty answer cell.
                if (qHead["TheAnswer"] != DBNull.Value)
                {
                    if (Convert.ToInt32(qHead["TheAnswer"]) > 0)
                        sTmp = AnswerHelper.ChangeToABC(qHead["TheAnswer"]);
                    else
                        sTmp = "";
                }
                else
                    sTmp = "";
                WriteCell(nRow, table, "Đáp án", sTmp, mLableFont, 1);
                nRow++;
                WriteCell(nRow++, table, "Người nhập", qHead["AuthorName"].AsString(), mLableFont, 1);
                WriteCell(nRow++, table, "Ngày nhập", PubFuncs.DateToStr(qHead["InputDate"]), mLableFont, 1);
                // No increment here, so the following call writes its label and value into columns
                // 3 and 4 of the same row.
                WriteCell(nRow, table, "Ngày duyệt", PubFuncs.DateToStr(qHead["ApprovedDate"]), mLableFont, 1);
                WriteCell(nRow++, table, "Người duyệt", qHead["ApprovedBy"].AsString(), mLableFont, 3);
                WriteCell(nRow++, table, "Ngày khóa", PubFuncs.DateToStr(qHead["LockedDate"]), mLableFont, 1);
                WriteCell(nRow, table, "Ngày sửa đổi", PubFuncs.DateToStr(qHead["LUpdateDate"]), mLableFont, 1);
                WriteCell(nRow++, table, "Người sửa", qHead["LUpdateName"].AsString(), mLableFont, 3);
                WriteCell(nRow, table, "Ngày loại bỏ", PubFuncs.DateToStr(qHead["ActiveSetDate"]), mLableFont, 1);
                WriteCell(nRow++, table, "Người loại bỏ", qHead["ActiveSetBy"].AsString(), mLableFont, 3);
                sTmp = "";
                // If NoOfAnswers or any AnswerNSwapYN column is missing, the loop stops and the
                // labels found so far are kept.
                try
                {
                    int totalAns = Convert.ToInt32(qHead["NoOfAnswers"]);
                    for (int i = 1; i <= totalAns; i++)
                    {
                        if (qHead["Answer" + i.AsString() + "SwapYN"].AsString() == "True")
                            sTmp += "," + AnswerHelper.ChangeToABC(i);
                    }
                }
                catch { }

                // Drops the leading comma, leaving the labels of the swappable answers joined by
                // commas.
                if (sTmp != "") sTmp = sTmp.Substring(1);
                WriteCell(nRow++, table, "Hoán vị", sTmp, mLableFont, 1);
                WriteCell(nRow++, table, "Độ khó chủ quan", qHead["DiffLvlSubjective"].AsString(), mLableFont, 1);
                WriteCell(nRow++, table, "Độ phân biệt chủ quan", qHead["DistincLvlSubjective"].AsString(), mLableFont, 1);
                WriteCell(nRow++, table, "Độ khó thống kê", qHead["DiffLvlAvgStat"].AsString(), mLableFont, 1);
                WriteCell(nRow++, table, "Số mẫu thống kê", qHead["TotalStatSample"].AsString(), mLableFont, 1);
                WriteCell(nRow++, table, "Độ phân biệt thống kê", qHead["DistincLvlAvgStat"].AsString(), mLableFont, 1);                
                // Each pair of merges joins columns 2, 3 and 4 of one row: after the first merge
                // the old column 4 becomes cell 3, which the second merge joins again. Rows 3 to 6
                // get one wide value cell.
                table.Cell(3, 3).Merge(table.Cell(3, 2));
                table.Cell(3, 3).Merge(table.Cell(3, 2));
                table.Cell(4, 3).Merge(table.Cell(4, 2));
                table.Cell(4, 3).Merge(table.Cell(4, 2));
                table.Cell(5, 3).Merge(table.Cell(5, 2));
                table.Cell(5, 3).Merge(table.Cell(5, 2));
                table.Cell(6, 3).Merge(table.Cell(6, 2));
                table.Cell(6, 3).Merge(table.Cell(6, 2));
            }
        }
        /// <summary>
        /// Prints the parent's info table, then a bordered table with one row per child question
        /// under a two-row header.
        /// </summary>
        public static void M_PrintQuestionInfo(Document oDoc, ObjectId questId)
        {
            S_PrintQuestionInfo(oDoc, questId);
            DataTable children = DbConnect.Select("Select * From Question Where ParentID=@0 Order by ChildOrderNo", McBank.TreeHelper.ToolTipProvider.conn, questId);
            Font mLableFont = new Font()
            {
                Name = "Times New Roman",
                Size = 12,
                Bold = 1
            };
            NewLine(oDoc);
            Range range = oDoc.Paragraphs.Last.Range;
            range.Text = "Thuộc tính câu hỏi con";
            range.Font.Bold = 1;
            NewLine(oDoc);
            range = oDoc.Paragraphs.Last.Range;
            object defaultBehavior = WdDefaultTableBehavior.wdWord9TableBehavior;
            object behavior = WdAutoFitBehavior.wdAutoFitWindow;
            // Child rows are placed at ChildOrderNo + 2, so ChildOrderNo values must lie between 1
            // and the child count to land inside the table.
            Table table = oDoc.Tables.Add(range, children.Rows.Count + 2, 7, ref defaultBehavior, ref behavior);
            table.Borders.Enable = 1;
            table.Columns[1].Width = oDoc.Application.CentimetersToPoints(1.5f);
            table.Columns[3].Width = oDoc.Application.CentimetersToPoints(2.5f);
            table.Columns[4].Width = oDoc.Application.CentimetersToPoints(2.5f);
            table.Columns[5].Width = oDoc.Application.CentimetersToPoints(2.5f);
            table.Columns[6].Width = oDoc.Application.CentimetersToPoints(2.5f);
            table.Columns[7].Width = oDoc.Application.CentimetersToPoints(2.5f);
            table.Cell(1, 1).Range.Text = "Câu";
            table.Cell(1, 2).Range.Text = "Đáp án";
            table.Cell(1, 3).Range.Text = "Cho hoán vị";
            table.Cell(1, 4).Range.Text = "Độ khó";
            table.Cell(1, 6).Range.Text = "Độ phân biệt";
            table.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;            
            // After this merge row 1 has one cell fewer, so Cell(1,5) and Cell(1,6) below are the
            // original columns 6 and 7; both group headers then span two sub-columns.
            table.Cell(1, 4).Merge(table.Cell(1, 5));
            table.Cell(1, 5).Merge(table.Cell(1, 6));
            // The first three headers span both header rows; row 2 holds only the sub-headers
            // under the two merged group headers.
            table.Cell(1, 1).Merge(table.Cell(2, 1));
            table.Cell(1, 2).Merge(table.Cell(2, 2));
            table.Cell(1, 3).Merge(table.Cell(2, 3));
            table.Cell(2, 4).Range.Text = "Chủ quan";
            table.Cell(2, 6).Range.Text = "Chủ quan";
            table.Cell(2, 5).Range.Text = "Khách quan";
            table.Cell(2, 7).Range.Text = "Khách quan";
            int index;
            foreach (DataRow child in children.Rows)
            {
                index = Convert.ToInt32(child["ChildOrderNo"]);
                table.Cell(index + 2, 1).Range.Text = index.AsString();
                // Zero or null answers leave the cell empty.
                if (child["TheAnswer"] != DBNull.Value && child["TheAnswer"].AsString() != "0")
                {
                    table.Cell(index + 2, 2).Range.Text = AnswerHelper.ChangeToABC(Convert.ToInt32(child["TheAnswer"]));
                }
                if (child["ChildSwapYN"].AsString() == "True")
                {
                    table.Cell(index + 2, 3).Range.Text = "x";
                }                
                table.Cell(index + 2, 4).Range.Text = child["DiffLvlSubjective"].AsString();
                table.Cell(index + 2, 5).Range.Text = child["DiffLvlAvgStat"].AsString();
                table.Cell(index + 2, 6).Range.Text = child["DistincLvlSubjective"].AsString();
                table.Cell(index + 2, 7).Range.Text = child["DistincLvlAvgStat"].AsString();
            }
        }
        public static void NewLine(Document oDoc, int SpaceSize) { newLine(oDoc, SpaceSize); }
        /// <summary>
        /// Collapses to the end of the last paragraph and inserts a page break there.
        /// </summary>
        public static void NewPage(Document oDoc)
        {
            Range range = oDoc.Paragraphs.Last.Range;
            object direction = WdCollapseDirection.wdCollapseEnd;
            range.Collapse(ref direction);
            object breakType = WdBreakType.wdPageBreak;
            range.InsertBreak(ref breakType);
        }
        /// <summary>
        /// Appends a paragraph after the collapsed point at the document end; later writers read
        /// oDoc.Paragraphs.Last to find it.
        /// </summary>
        static void newLine(Document oDoc, int SpaceSize)
        {
            Range range = oDoc.Paragraphs.Last.Range;
            object direction = WdCollapseDirection.wdCollapseEnd;
            range.Collapse(ref direction);
            range.InsertParagraphAfter();
            // A positive SpaceSize sets the font size of the first paragraph of the collapsed
            // range, giving a gap of chosen height.
            if (SpaceSize > 0)
            {
                range = range.Paragraphs[1].Range;
                range.Font.Size = SpaceSize;
            }
        }
        public static void NewLine(Document oDoc) { NewLine(oDoc, 0); }

        public static void FindAndReplaceTextInDocument(Range range, string textFind, string textReplace)
        {
            findAndReplaceTextInDocument(range, textFind, textReplace);
        }
        /// <summary>
        /// Replace-all, searching forward and wrapping, without wildcards, so tokens such as
        /// "[&lt;1&gt;]" are found as typed. When Execute fails, ExecuteOld is tried; if that also
        /// fails, the stack trace is shown and shapes are skipped.
        /// </summary>
        static void findAndReplaceTextInDocument(Range range, string textFind, string textReplace)
        {
            object findText = textFind;
            object replaceWithText = textReplace;
            object wrap = WdFindWrap.wdFindContinue;
            object replace = WdReplace.wdReplaceAll;
            // The same false value fills every unused option, so case, whole-word, sounds-like,
            // word-forms and format matching stay off.
            object missing = false;
            object forward = true;
            try
            {
                range.Find.Execute(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref forward, ref wrap, ref missing, ref replaceWithText, ref replace, ref missing, ref missing, ref missing, ref missing);
            }
            catch
            {
                try
                {
                    range.Find.ExecuteOld(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref forward, ref wrap, ref missing, ref replaceWithText, ref replace);
                }
                catch(Exception xe)
                {
                    MessageBox.Show(xe.StackTrace);
                    return;
                }
            }
            // Iterate through all shapes, and then the shape's text frame. Then execute find and replace.
            foreach (Shape myShape in range.Document.Shapes)
            {
                // Shapes are taken from the whole document, not from the range, so a call for one
                // question also replaces matches in every text frame of the document.
                if (myShape.TextFrame.HasText > 0)
                {
                    Range shapeRange = myShape.TextFrame.TextRange;                    
                    try
                    {                        
                        shapeRange.Find.Execute(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref forward, ref wrap, ref missing, ref replaceWithText, ref replace, ref missing, ref missing, ref missing, ref missing);
                    }
                    catch
                    {                        
                        shapeRange.Find.ExecuteOld(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref forward, ref wrap, ref missing, ref replaceWithText, ref replace);
                    }
                }
            }
        }
    }
}
