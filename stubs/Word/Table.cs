// Stands in for Microsoft Word's object model (Microsoft.Office.Interop.Word): tables, kept in the
// document's text as cells that each end with a '\a' mark.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Tables : Items<Table>
    {
        internal Tables(Document document) : base(document.tables) { }

        /// <summary>The table replaces the range's text; a paragraph mark at its end stays, after the table.</summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            var table = new Table(Range, NumRows, NumColumns);
            list.Add(table);
            return table;
        }
    }

    public class Table
    {
        readonly Document document;
        readonly List<List<Cell>> rows = new List<List<Cell>>();
        readonly List<Column> columns = new List<Column>();

        internal Table(Range range, int numRows, int numColumns)
        {
            document = range.Document;
            int end = range.End > range.Start && document.text[range.End - 1] == '\r' ? range.End - 1 : range.End;
            document.Delete(range.Start, end);
            int p = document.Insert(range.Start, new string('\a', numRows * numColumns));
            for (int r = 0; r < numRows; r++)
            {
                rows.Add(new List<Cell>());
                for (int c = 0; c < numColumns; c++, p++) rows[r].Add(new Cell(this, new Range(document, p, p + 1)));
            }
            for (int c = 0; c < numColumns; c++) columns.Add(new Column());
        }

        public Application Application => document.Application;
        public Borders Borders { get; } = new Borders();
        public Items<Column> Columns => new Items<Column>(columns);
        public Range Range => new Range(document, rows[0][0].span.Start, rows.Last().Last().span.End);
        public Cell Cell(int Row, int Column) { return rows[Row - 1][Column - 1]; }

        /// <summary>Cells of one row become one cell and the later cells of the row move left; down a
        /// column, the lower cell's text moves into the upper one and the lower row keeps its cells.</summary>
        internal void Merge(Cell a, Cell b)
        {
            if (b.span.Start < a.span.Start) { Cell first = b; b = a; a = first; }
            string upper = a.Content, lower = b.Content;
            List<Cell> row = rows.First(r => r.Contains(a));
            if (row.Contains(b))
            {
                int mark = a.span.End - 1;
                document.Delete(mark, mark + 1);
                if (upper != "" && lower != "") document.Insert(mark, "\r");
                a.span.End = b.span.End;
                row.Remove(b);
            }
            else if (lower != "")
            {
                a.Range.Text = upper == "" ? lower : upper + "\r" + lower;
                b.Range.Text = "";
            }
        }

        /// <summary>The cells of each row joined by tabs, each row a paragraph; the table is gone.</summary>
        public Range ConvertToText(ref object Separator, ref object NestedTables)
        {
            Range range = Range;
            foreach (List<Cell> row in rows)
                foreach (Cell cell in row) document.Put(cell.span.End - 1, cell == row.Last() ? '\r' : '\t');
            document.tables.Remove(this);
            return range;
        }
    }

    public class Cell
    {
        readonly Table table;
        internal readonly Range span;

        internal Cell(Table table, Range span)
        {
            this.table = table;
            this.span = span;
        }

        internal string Content => span.Document.text.Substring(span.Start, span.End - span.Start - 1);
        public Range Range => new Range(span.Document, span.Start, span.End);
        public float LeftPadding { get; set; }
        public float RightPadding { get; set; }
        public WdCellVerticalAlignment VerticalAlignment { get; set; }
        public void Merge(Cell MergeTo) { table.Merge(this, MergeTo); }
    }

    public class Column
    {
        public float Width { get; set; }
    }

    public class Borders
    {
        public int Enable { get; set; }
    }
}
