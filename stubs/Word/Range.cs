// Stands in for Microsoft Word's object model (Microsoft.Office.Interop.Word): ranges, their formatting,
// paragraphs and find and replace, over the in-memory document of Document.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal Range(Document document, int start, int end)
        {
            Document = document;
            SetRange(start, end);
            document.ranges.Add(new WeakReference<Range>(this));
        }

        int start, end;
        public Document Document { get; }
        /// <summary>Moving one end past the other moves both, as in Word.</summary>
        public int Start { get => start; set { start = value; end = Math.Max(end, value); } }
        public int End { get => end; set { end = value; start = Math.Min(start, value); } }
        public void SetRange(int start, int end) { this.start = start; this.end = end; }

        /// <summary>Setting replaces the characters; a cell mark or the document's last paragraph mark at
        /// the end stays, and the range then covers the new text and that mark.</summary>
        public string Text
        {
            get => Document.text.Substring(Start, End - Start);
            set
            {
                int keep = End > Start && (Document.text[End - 1] == '\a' || End == Document.text.Length) ? 1 : 0;
                Document.Delete(Start, End - keep);
                int p = Document.Insert(Start, value);
                SetRange(p, p + value.Length + keep);
            }
        }

        public void InsertBefore(string text) { Document.Insert(Start, text); }
        public void InsertAfter(string text)
        {
            int p = Document.Insert(End, text);
            End = Math.Max(End, p + text.Length);
        }
        public void InsertParagraphAfter()
        {
            int p = Document.Insert(End, "\r");
            if (Start > p) Start = p + 1;
            End = Math.Max(End, p + 1);
        }
        /// <summary>
        /// The type argument is ignored: every break here is a page break, '\f', while Word inserts
        /// the kind that type names.
        /// </summary>
        public void InsertBreak(ref object type) { Text = "\f"; }
        public void Collapse(ref object direction)
        {
            if (WdCollapseDirection.wdCollapseEnd.Equals(direction)) start = end; else end = start;
        }
        /// <summary>
        /// Does nothing here; in Word it makes the range the selection.
        /// </summary>
        public void Select() { }

        public Font Font
        {
            get => new Font(Document, () => Enumerable.Range(Start, End - Start).ToList());
            set => value.CopyTo(Font);
        }
        public WdUnderline Underline { get => Font.Underline; set => Font.Underline = value; }
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);
        public Paragraphs Paragraphs => new Paragraphs(this);
        /// <summary>
        /// Gives every table of the document, while Word's Range.Tables holds only the tables
        /// inside the range.
        /// </summary>
        public Tables Tables => new Tables(Document);
        /// <summary>
        /// The whole document's inline shapes, not only those in the range as in Word.
        /// </summary>
        public InlineShapes InlineShapes => Document.InlineShapes;
        public Find Find => new Find(this);
    }

    /// <summary>Formatting bound to some characters of a document, or free (a new Font) to be copied.</summary>
    public abstract class Formatting
    {
        readonly Document document;
        readonly Func<List<int>> positions;
        readonly Format own = new Format();
        readonly List<Action<Format>> changes = new List<Action<Format>>();

        internal Formatting(Document document, Func<List<int>> positions)
        {
            this.document = document;
            this.positions = positions;
        }

        internal T Get<T>(Func<Format, T> read) { return read(positions == null ? own : document.formats[positions()[0]]); }
        internal void Set(Action<Format> write)
        {
            changes.Add(write);
            if (positions == null) write(own);
            else foreach (int p in positions()) write(document.formats[p]);
        }
        internal void CopyTo(Formatting target) { changes.ForEach(target.Set); }
    }

    public class Font : Formatting
    {
        public Font() : base(null, null) { }
        internal Font(Document document, Func<List<int>> positions) : base(document, positions) { }

        public string Name { get => Get(f => f.Name); set => Set(f => f.Name = value); }
        public float Size { get => Get(f => f.Size); set => Set(f => f.Size = value); }
        public int Bold { get => Get(f => f.Bold); set => Set(f => f.Bold = value); }
        public int Italic { get => Get(f => f.Italic); set => Set(f => f.Italic = value); }
        public WdUnderline Underline { get => Get(f => f.Underline); set => Set(f => f.Underline = value); }
        public WdColor Color { get => Get(f => f.Color); set => Set(f => f.Color = value); }

        /// <summary>Back to the regular font: no bold, italic or underline, automatic colour.</summary>
        public void Reset()
        {
            Set(f => { f.Bold = 0; f.Italic = 0; f.Underline = WdUnderline.wdUnderlineNone; f.Color = WdColor.wdColorAutomatic; });
        }
    }

    /// <summary>The format of each paragraph of a range, kept on the paragraphs' end marks.</summary>
    public class ParagraphFormat : Formatting
    {
        internal ParagraphFormat(Range range) : base(range.Document, () => range.Document.Marks(range.Start, range.End)) { }

        public WdParagraphAlignment Alignment { get => Get(f => f.Alignment); set => Set(f => f.Alignment = value); }
        public float SpaceBefore { get => Get(f => f.SpaceBefore); set => Set(f => f.SpaceBefore = value); }
        public float FirstLineIndent { get => Get(f => f.FirstLineIndent); set => Set(f => f.FirstLineIndent = value); }
        public float LeftIndent { get => Get(f => f.LeftIndent); set => Set(f => f.LeftIndent = value); }
    }

    public class Paragraphs : Items<Paragraph>
    {
        readonly ParagraphFormat format;

        internal Paragraphs(Range range) : base(new List<Paragraph>())
        {
            format = range.ParagraphFormat;
            string text = range.Document.text;
            foreach (int mark in range.Document.Marks(range.Start, range.End))
                list.Add(new Paragraph(new Range(range.Document, text.Substring(0, mark).LastIndexOfAny(Document.ParagraphEnds) + 1, mark + 1)));
        }

        public float SpaceBefore { get => format.SpaceBefore; set => format.SpaceBefore = value; }
        public WdParagraphAlignment Alignment { get => format.Alignment; set => format.Alignment = value; }
        public float FirstLineIndent { get => format.FirstLineIndent; set => format.FirstLineIndent = value; }
    }

    public class Paragraph
    {
        internal Paragraph(Range range) { Range = range; }
        public Range Range { get; }
        public ParagraphFormat Format => Range.ParagraphFormat;
        public float SpaceBefore { get => Format.SpaceBefore; set => Format.SpaceBefore = value; }
    }

    /// <summary>A literal search inside a range; the arguments come in Word's order.</summary>
    public class Find
    {
        readonly Range range;
        internal Find(Range range) { this.range = range; }

        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            return ExecuteOld(ref FindText, ref MatchCase, ref MatchWholeWord, ref MatchWildcards, ref MatchSoundsLike,
                ref MatchAllWordForms, ref Forward, ref Wrap, ref Format, ref ReplaceWith, ref Replace);
        }

        /// <summary>Replaces the first match inside the range, or every match with wdReplaceAll; the range
        /// keeps covering its text.</summary>
        public bool ExecuteOld(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace)
        {
            // A case-sensitive literal search inside the range: MatchCase, Forward, Wrap, Format
            // and the other flags are ignored. The range is not moved onto the match as Word moves
            // it. Any Replace value but wdReplaceAll, wdReplaceNone included, replaces the first
            // match.
            string find = (string)FindText, with = (string)ReplaceWith;
            Document document = range.Document;
            bool found = false;
            for (int i = range.Start; (i = document.text.IndexOf(find, i, StringComparison.Ordinal)) >= 0 && i + find.Length <= range.End; i += with.Length)
            {
                found = true;
                document.Insert(i, with);
                document.Delete(i + with.Length, i + with.Length + find.Length);
                if (!WdReplace.wdReplaceAll.Equals(Replace)) break;
            }
            return found;
        }
    }
}
