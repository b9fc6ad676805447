namespace ExcelComp.Models
{
    /// <summary>
    /// One difference found by the compare. Row and Column are 1-based, and 0 for a sheet that one
    /// book lacks.
    /// </summary>
    public class CompareResult
    {
        public int Number { get; set; }
        public CompareType Type { get; set; }
        public int SheetIndex { get; set; }
        public string SheetName1 { get; set; }
        public string SheetName2 { get; set; }
        public string Address { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }

        /// <summary>
        /// 種別を画面のチェックボックスと同じ言葉で返す
        /// </summary>
        public string DisplayType
        {
            get
            {
                switch (Type)
                {
                    case CompareType.Formula:
                        return "数式";
                    case CompareType.Format:
                        return "書式";
                    default:
                        return "値";
                }
            }
        }
    }
}
