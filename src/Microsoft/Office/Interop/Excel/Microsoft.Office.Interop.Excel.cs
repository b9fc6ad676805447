using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    // Summary:
    //     Represents a worksheet or a chart sheet.
    [ComImportAttribute()]
    [TypeIdentifierAttribute]
    [GuidAttribute("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        // Summary:
        //     Returns an Application object that represents the creator of the specified
        //     object. (Read-only).
        Application Application
        {
            // These DispIds must match the dispatch IDs in Excel's type library, because calls are
            // routed by number and a changed value would reach a different member.
            [DispId(148)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        //
        // Summary:
        //     The name of the object.
        string Name
        {
            [DispId(110)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The setter shares DispId 110 with the getter because COM exposes a property's get
            // and put under one dispatch ID. Giving them different IDs would split the property.
            [DispId(110)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        //
        // Summary:
        //     Returns a Range object that represents all the cells on the worksheet (not
        //     just the cells that are currently in use). Read-only.
        Range Cells
        {
            // Spans the whole sheet, not just the used area, so iterating it without bounds visits
            // every cell.
            [DispId(238)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        //
        // Summary:
        //     Returns a Range object that represents a cell or a range of cells.
        //     Range's indexer takes the cells: Range["A1"], Range["A1", "C5"] or two Ranges.
        Range Range
        {
            [DispId(197)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        //
        // Summary:
        //     Returns a Range object that represents all the rows on the worksheet.
        //     (Read-only).
        Range Rows
        {
            [DispId(258)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
