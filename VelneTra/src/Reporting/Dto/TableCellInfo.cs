/*
 * Holds optional text, alignment, border, background, font and height settings for one iTextSharp
 * table cell; nullable members can stay unset.
 */
using iTextSharp.text;

namespace VelneTra.Reporting.Dto
{
    class TableCellInfo
    {
        public string Content { get; set; }
        public int? VerticalAlignment { get; set; }
        public int? HorizontalAlignment { get; set; }
        public iTextSharp.text.BaseColor BackgroundColor { get; set; }
        public int? Border { get; set; }
        public iTextSharp.text.Font Font { get; set; }

        public float? FixedHeight { get; set; }
    }
}
