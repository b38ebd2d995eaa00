// Stands in for Microsoft Word's interop enumerations: the members the printing code names.
namespace Microsoft.Office.Interop.Word
{
    public enum WdColor { wdColorAutomatic, wdColorBlue, wdColorLightBlue, wdColorRed }
    /// <summary>
    /// wdUnderlineDouble is 2 here, unlike Word, where it is 3.
    /// </summary>
    public enum WdUnderline { wdUnderlineNone, wdUnderlineSingle, wdUnderlineDouble }
    public enum WdParagraphAlignment { wdAlignParagraphLeft, wdAlignParagraphCenter, wdAlignParagraphJustify }
    public enum WdCellVerticalAlignment { wdCellAlignVerticalTop, wdCellAlignVerticalCenter }
    public enum WdAutoFitBehavior { wdAutoFitFixed, wdAutoFitContent, wdAutoFitWindow }
    public enum WdDefaultTableBehavior { wdWord9TableBehavior }
    public enum WdTableFieldSeparator { wdSeparateByTabs }
    public enum WdCollapseDirection { wdCollapseStart, wdCollapseEnd }
    public enum WdBreakType { wdPageBreak }
    public enum WdFindWrap { wdFindContinue }
    public enum WdReplace { wdReplaceNone, wdReplaceOne, wdReplaceAll }
}
