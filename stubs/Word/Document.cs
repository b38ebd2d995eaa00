// Stands in for Microsoft Word's object model (Microsoft.Office.Interop.Word), which cannot run here:
// a plain document kept in memory, so that what the print jobs write into it can be read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public float CentimetersToPoints(float centimeters) { return centimeters * 72f / 2.54f; }
    }

    public class PageSetup
    {
        public float PageWidth = 595.3f, LeftMargin = 72, RightMargin = 72;
    }

    /// <summary>The format of one character; a paragraph's format is kept on its end mark.</summary>
    class Format
    {
        public string Name = "Times New Roman";
        public float Size = 12;
        public int Bold, Italic;
        public WdUnderline Underline;
        public WdColor Color;
        public WdParagraphAlignment Alignment;
        public float SpaceBefore, FirstLineIndent, LeftIndent;
        public Format Clone() { return (Format)MemberwiseClone(); }
    }

    /// <summary>
    /// The main story as one string: '\r' ends a paragraph, '\a' a table cell, '\f' is a page break.
    /// Every range handed out stays live: the edits below move, grow and shrink it.
    /// </summary>
    public class Document
    {
        internal static readonly char[] ParagraphEnds = { '\r', '\a' };
        internal string text = "\r";
        internal readonly List<Format> formats = new List<Format> { new Format() };
        internal readonly List<WeakReference<Range>> ranges = new List<WeakReference<Range>>();
        internal readonly List<Table> tables = new List<Table>();
        internal readonly List<InlineShape> controls = new List<InlineShape>();

        public Application Application { get; } = new Application();
        public PageSetup PageSetup { get; } = new PageSetup();
        public Range Content => new Range(this, 0, text.Length);
        public Paragraphs Paragraphs => Content.Paragraphs;
        public Tables Tables => new Tables(this);
        public InlineShapes InlineShapes => new InlineShapes(controls);
        public Items<Shape> Shapes => new Items<Shape>(new List<Shape>());

        /// <summary>Inserts s in front of position p, taking that character's format; nothing goes after
        /// the last paragraph mark. Returns where s went.</summary>
        internal int Insert(int p, string s)
        {
            p = Math.Min(p, text.Length - 1);
            text = text.Insert(p, s);
            Format format = formats[p];
            formats.InsertRange(p, s.Select(c => format.Clone()));
            foreach (Range r in Live())
            {
                if (p < r.Start) r.SetRange(r.Start + s.Length, r.End + s.Length);
                else if (p == r.Start || p < r.End) r.End += s.Length;
            }
            return p;
        }

        internal void Delete(int start, int end)
        {
            text = text.Remove(start, end - start);
            formats.RemoveRange(start, end - start);
            Func<int, int> map = x => x <= start ? x : x >= end ? x - (end - start) : start;
            foreach (Range r in Live()) r.SetRange(map(r.Start), map(r.End));
        }

        /// <summary>The ranges that someone still holds; the ones no longer held are let go.</summary>
        IEnumerable<Range> Live()
        {
            ranges.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (WeakReference<Range> w in ranges)
                if (w.TryGetTarget(out Range r)) yield return r;
        }

        internal void Put(int p, char c) { text = text.Remove(p, 1).Insert(p, c.ToString()); }

        /// <summary>The end marks of the paragraphs that the span from start to end touches.</summary>
        internal List<int> Marks(int start, int end)
        {
            var marks = new List<int>();
            int p = Math.Min(start, text.Length - 1);
            do { p = text.IndexOfAny(ParagraphEnds, p); marks.Add(p++); } while (p < end);
            return marks;
        }
    }

    /// <summary>A collection counted from 1, as Word's are.</summary>
    public class Items<T> : IEnumerable<T>
    {
        internal readonly List<T> list;
        internal Items(List<T> list) { this.list = list; }
        public int Count => list.Count;
        public T this[int index] => list[index - 1];
        public T Last => list[list.Count - 1];
        public IEnumerator<T> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class Shape
    {
        public TextFrame TextFrame { get; } = new TextFrame();
    }

    public class TextFrame
    {
        public int HasText { get; }
        public Range TextRange { get; }
    }

    public class InlineShapes : Items<InlineShape>
    {
        internal InlineShapes(List<InlineShape> list) : base(list) { }

        /// <summary>Adds a form control; it adds no text, and the document keeps it in order.</summary>
        public InlineShape AddOLEControl(ref object ClassType, ref object Range)
        {
            var shape = new InlineShape();
            list.Add(shape);
            return shape;
        }
    }

    public class InlineShape
    {
        public OLEFormat OLEFormat { get; } = new OLEFormat();
    }

    public class OLEFormat
    {
        public object Object { get; } = new OptionControl();
    }

    /// <summary>An option button of a web form.</summary>
    public class OptionControl
    {
        public string HTMLName { get; set; }
        public string Value { get; set; }
    }
}
