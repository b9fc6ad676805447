/*
 * Compares two Excel workbooks cell by cell in a hidden Excel instance and shows the differences
 * in a result list beside a left and right read-only grid for each sheet. The compare button
 * checks both paths and starts a background thread. That thread copies the files to temp paths,
 * opens the copies, builds and fills a grid pair per sheet index, and sends value, formula and
 * number-format differences to the view model through the dispatcher. Selecting a result
 * highlights the matching cell in both grids and shows that sheet's pair. The Excel instance is
 * created on load and quit on close, and comparing, sheet selection and export all share it.
 */
using Syrevel;
using ExcelComp.Models;
using ExcelComp.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelComp.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// ビューモデル
        /// </summary>
        public MainWindowViewModel ViewModel;

        /// <summary>
        /// コンペア処理を実行するスレッド
        /// </summary>
        private Thread _CompareThread;

        /// <summary>
        /// Excel アプリケーションクラス
        /// </summary>
        private Microsoft.Office.Interop.Excel._Application _Excel;

        /// <summary>
        /// SyrevelGrid のリスト (ファイル 1)
        /// </summary>
        private List<SyrevelGrid> _GridList1;

        /// <summary>
        /// SyrevelGrid のリスト (ファイル 2)
        /// </summary>
        private List<SyrevelGrid> _GridList2;

        /// <summary>
        /// 選択されているシートのインデックス
        /// </summary>
        private int _SelectedSheetIndex;

        /// <summary>
        /// 選択されているセル (ファイル 1)
        /// </summary>
        private SyrevelGridCell _SelectedCell1;

        /// <summary>
        /// 選択されているセル (ファイル 2)
        /// </summary>
        private SyrevelGridCell _SelectedCell2;

        /// <summary>
        /// シート選択情報のリスト
        /// </summary>
        private List<SheetSelection> _SheetSelections;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            // The named controls used later, such as gridSheetContainer and btnCompare, exist only
            // after this call, so it runs before anything else.
            InitializeComponent();

            // 位置とサイズをコンフィグから復元する
            Config config = App.Current.Config;

            // Restores the saved bounds; Window_Closed writes them back with Left and Top clamped
            // to at least 0 and Width and Height to at least 100.
            Left = config.MainWindowLeft;
            Top = config.MainWindowTop;
            Width = config.MainWindowWidth;
            Height = config.MainWindowHeight;

            // データコンテキスト用モデル
            ViewModel = new MainWindowViewModel();

            // データコンテキストの設定
            DataContext = this.ViewModel;

            // リストの生成
            _GridList1 = new List<SyrevelGrid>();
            // Each list holds one grid per compared sheet index in sheet order, so index s - 1 of
            // either list is the grid for sheet s; both lists are emptied and refilled on every
            // compare.
            _GridList2 = new List<SyrevelGrid>();

            // ブックが修正されているフラグを、true に設定する
            ViewModel.IsBookModified = true;

            // シート選択を初期化する
            _SheetSelections = new List<SheetSelection>();

            // ファイルパスを初期化する
            if (!string.IsNullOrEmpty(App.Current.FilePath1))
            {
                // A preset path is copied into the view model only when it is non-empty; otherwise
                // the path stays as the view model created it.
                ViewModel.FilePath1 = App.Current.FilePath1;
            }

            if (!string.IsNullOrEmpty(App.Current.FilePath2))
            {
                ViewModel.FilePath2 = App.Current.FilePath2;
            }
        }

        /// <summary>
        /// 2 つの SyrevelGrid をコントロールに追加する
        /// </summary>
        /// <param name="rowCount1">行数</param>
        /// <param name="rowCount2">行数</param>
        /// <param name="colCount1">列数</param>
        /// <param name="colCount2">列数</param>
        private void AddSyrevelGrid(int rowCount1, int rowCount2, int colCount1, int colCount2)
        {
            // UI スレッドにメソッドの実行を委譲する
            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                // 左側の Excel ファイルのシート
                var grid1 = new SyrevelGrid
                {
                    IsReadOnly = true,
                    Margin = new Thickness(0, 0, 4, 0),
                    Visibility = Visibility.Hidden
                };

                // Dispatcher.Invoke blocks the worker until this delegate has run, so when the
                // caller reads _GridList1.Last() right after, this grid is already in the list.
                // The left grid goes into column 0 of gridSheetContainer and starts hidden until
                // SelectSheet shows it.
                Grid.SetColumn(grid1, 0);
                _GridList1.Add(grid1);
                gridSheetContainer.Children.Add(grid1);

                // 右側の Excel ファイルのシート
                var grid2 = new SyrevelGrid
                {
                    IsReadOnly = true,
                    Margin = new Thickness(4, 0, 0, 0),
                    Visibility = Visibility.Hidden
                };

                // The right grid sits in column 1; because both grids are added in the same
                // delegate, the two lists grow together and stay the same length.
                Grid.SetColumn(grid2, 1);
                _GridList2.Add(grid2);
                gridSheetContainer.Children.Add(grid2);

                // 列を追加する
                for (int i = 0; i < Math.Max(colCount1, colCount2); i++)
                {
                    // Both grids get the larger of the two column counts, so every (r, c) the
                    // compare loop visits exists on both sides even where one sheet is narrower;
                    // e.g. i = 26 asks GetColumnNumber for 27 and gets the header AA.
                    grid1.Columns.Add(new SyrevelGridColumn { Header = GetColumnNumber(i + 1) });
                    grid2.Columns.Add(new SyrevelGridColumn { Header = GetColumnNumber(i + 1) });
                }

                // 行を追加する
                for (int i = 0; i < Math.Max(rowCount1, rowCount2); i++)
                {
                    // Rows are sized the same way: last cells in rows 5 and 8 give 8 rows in each
                    // grid, addressed 0-based as r - 1 by the compare loop.
                    grid1.Rows.Add(new SyrevelGridRow());
                    grid2.Rows.Add(new SyrevelGridRow());
                }
            });
        }

        /// <summary>
        /// 比較をキャンセルする
        /// </summary>
        private void CancelCompare()
        {
            // スレッドを中断し、完了を待つ
            _CompareThread.Abort();
            // Abort raises ThreadAbortException in the worker, whose finally closes the books and
            // clears IsComparing, and Join waits for that before this method resets the UI. The
            // worker's own label reset after its finally is not reached on abort, because that
            // exception is raised again at the end of its catch block, so the label is set here.
            _CompareThread.Join();

            // ボタンラベルを設定する
            btnCompare.Content = "比較";

            // Setting IsComparing and the message here leaves the view model idle at whatever
            // point the abort reached the worker.
            ViewModel.IsComparing = false;
            ViewModel.Message = "コンペアをキャンセルしました";
        }

        /// <summary>
        /// BOOK をコンペアするスレッドメソッド
        /// </summary>
        private void CompareBookThread()
        {
            // テンポラリファイルを作成し、比較するファイルをコピーする
            if (string.IsNullOrEmpty(ViewModel.TempFilePath1)) ViewModel.TempFilePath1 = Path.GetTempFileName();
            // Temp paths are created once and reused by later compares; Window_Closed deletes
            // them.
            if (string.IsNullOrEmpty(ViewModel.TempFilePath2)) ViewModel.TempFilePath2 = Path.GetTempFileName();

            // Excel opens these copies rather than the selected files, and overwrite is true so a
            // second compare replaces the copy from the first.
            File.Copy(ViewModel.FilePath1, ViewModel.TempFilePath1, true);
            File.Copy(ViewModel.FilePath2, ViewModel.TempFilePath2, true);

            string path1 = ViewModel.TempFilePath1, path2 = ViewModel.TempFilePath2;

            // ストップウォッチ計測を開始する
            Stopwatch stopwatch = new Stopwatch();
            // Timing starts after the copies, so the reported seconds cover opening and comparing
            // only.
            stopwatch.Start();

            // Declared outside the try so the finally can close whichever book was opened,
            // including after an abort or when only the first Open succeeded.
            Excel._Workbook book1 = null, book2 = null;

            try
            {
                // 読み取り専用として開く
                book1 = _Excel.Workbooks.Open(path1, false, true);
                // The arguments after the path are UpdateLinks = false and ReadOnly = true of
                // Workbooks.Open.
                book2 = _Excel.Workbooks.Open(path2, false, true);

                // シートの枚数を取得する
                int sheetCount = Math.Max(book1.Worksheets.Count, book2.Worksheets.Count);

                // 結果の番号をカウントする変数
                int resultNumber = 1;

                // セルのテキスト
                string cellText1 = null, cellText2 = null;

                // セルの内容を表示するメソッド
                Action progressMethod = null;

                // シートインデックスは 1 から (Excel の仕様)
                for (int s = 1; s <= sheetCount; s++)
                {
                    // UI スレッドにメソッドの実行を委譲する
                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                    {
                        // The progress value is the share of sheets already finished. With 4
                        // sheets, s = 1 shows 0 and s = 4 shows 75; the end of the compare sets
                        // 100.
                        progressBar1.Value = (s - 1) * 100.0 / sheetCount;
                    });

                    // 一方のブックのシートが存在しない場合は結果に加えて次のシートへ
                    if (s > book1.Worksheets.Count)
                    {
                        // A sheet index past the end of book 1 yields one result with an empty
                        // address and Row and Column 0, and no grids are added. Every later index
                        // is also past that end, so grids exist only for indices both books share,
                        // which lvwResults_SelectionChanged relies on.
                        CompareResult result = new CompareResult
                        {
                            Number = resultNumber++,
                            Type = CompareType.Value,
                            SheetIndex = s,
                            SheetName1 = "シートが存在しません",
                            SheetName2 = book2.Worksheets[s].Name,
                            Address = "",
                            Row = 0,
                            Column = 0,
                            Value1 = "",
                            Value2 = ""
                        };

                        // Replace strips the absolute markers Excel puts in addresses, e.g. "$B$3"
                        // becomes "B3"; on this empty address it changes nothing.
                        result.Address = result.Address.Replace("$", "");

                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                        {
                            // CompareResults feeds the result list shown in the window, so items
                            // are added on the dispatcher thread, one Invoke per result.
                            ViewModel.CompareResults.Add(result);
                        });
                        continue;
                    }
                    else if (s > book2.Worksheets.Count)
                    {
                        // The mirror case: book 2 has fewer sheets, so this sheet exists only on
                        // the left.
                        CompareResult result = new CompareResult
                        {
                            Number = resultNumber++,
                            Type = CompareType.Value,
                            SheetIndex = s,
                            SheetName1 = book1.Worksheets[s].Name,
                            SheetName2 = "シートが存在しません",
                            Address = "",
                            Row = 0,
                            Column = 0,
                            Value1 = "",
                            Value2 = ""
                        };

                        result.Address = result.Address.Replace("$", "");

                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                        {
                            ViewModel.CompareResults.Add(result);
                        });
                        continue;
                    }

                    // シートを取得する
                    Excel._Worksheet sheet1 = (Excel._Worksheet)book1.Worksheets[s];
                    Excel._Worksheet sheet2 = (Excel._Worksheet)book2.Worksheets[s];

                    // 実際に使っているセルの範囲を取得する
                    // 先頭から読み込みたいので UsedRange ではなく SpecialCells を利用する
                    Excel.Range used1 = sheet1.Range["A1"].SpecialCells(Excel.XlCellType.xlCellTypeLastCell);
                    // The last cell of the used area gives the extent counted from A1; e.g. a last
                    // cell of C5 gives 5 rows and 3 columns.
                    int rowCount1 = used1.Row;
                    int colCount1 = used1.Column;

                    Excel.Range used2 = sheet2.Range["A1"].SpecialCells(Excel.XlCellType.xlCellTypeLastCell);
                    int rowCount2 = used2.Row;
                    int colCount2 = used2.Column;

                    // Taking the larger extent in each dimension makes the read range, and so both
                    // value arrays, the same size on both sheets.
                    int rowCount = Math.Max(used1.Row, used2.Row);
                    int colCount = Math.Max(used1.Column, used2.Column);

                    // 2 つの SyrevelGrid をコントロールに追加する
                    AddSyrevelGrid(rowCount1, rowCount2, colCount1, colCount2);

                    // 追加した SyrevelGrid を取得する
                    SyrevelGrid syrevelGrid1 = _GridList1.Last();
                    // Grids are added for every shared sheet, selected or not, which keeps list
                    // index s - 1 tied to sheet s.
                    SyrevelGrid syrevelGrid2 = _GridList2.Last();

                    // 選択されたシートのみ比較する
                    if (_SheetSelections.Count == 0 || _SheetSelections[s - 1].Select)
                    {
                        // An empty selection list means every sheet is compared; otherwise the
                        // entry at s - 1 decides, as btnSelectSheet_Click builds one entry per
                        // sheet index in order. The far corner's address, e.g. "$E$10", bounds the
                        // same A1-based range on both sheets.
                        string address = sheet1.Cells[rowCount, colCount].Address;
                        Excel.Range range1 = sheet1.Range["A1", address], range2 = sheet2.Range["A1", address];

                        // 行と列の数が 1 の場合を判定する
                        object[,] array1, array2;

                        // A single-cell Range gives a scalar rather than an array, so this case
                        // builds a 2 x 2 array and uses only [1, 1], matching the 1-based indexing
                        // of the arrays Excel returns for larger ranges; it stores the cell's
                        // displayed Text.
                        if (rowCount == 1 & colCount == 1)
                        {
                            // 行と列の数が 1 の場合、配列は動的にはコピーできないため、個々の値を取得して設定する
                            array1 = new object[2, 2];
                            array2 = new object[2, 2];

                            array1[1, 1] = range1.Text.ToString();
                            array2[1, 1] = range2.Text.ToString();
                        }
                        else
                        {
                            // For a multi-cell range Value is an object[,] whose bounds start at
                            // 1, with null for empty cells, read in one call instead of one COM
                            // call per cell.
                            array1 = range1.Value;
                            array2 = range2.Value;
                        }

                        // 数式を比較対象に含む場合
                        object[,] formulaArray1 = null, formulaArray2 = null;

                        // Formula arrays are read only when formulas are compared; otherwise they
                        // stay null, and the later reads sit under the same flag.
                        if (ViewModel.CompareFormula)
                        {
                            // 行と列の数が 1 の場合を判定する
                            if (rowCount == 1 & colCount == 1)
                            {
                                // 行と列の数が 1 の場合、配列は動的にはコピーできないため、個々の値を取得して設定する
                                formulaArray1 = new object[2, 2];
                                formulaArray2 = new object[2, 2];

                                formulaArray1[1, 1] = range1.Formula.ToString();
                                formulaArray2[1, 1] = range2.Formula.ToString();
                            }
                            else
                            {
                                // Formula gives each cell's formula text, or the constant as text
                                // for cells without a formula.
                                formulaArray1 = range1.Formula;
                                formulaArray2 = range2.Formula;
                            }
                        }

                        // セルの値を比較する
                        for (int r = 1; r <= Math.Max(rowCount1, rowCount2); r++)
                        {
                            // The cell-display delegate is rebuilt once per row and captures r, c
                            // and the two text locals by reference. Dispatcher.Invoke runs it
                            // synchronously, so each call writes the current cell's texts, and one
                            // instance serves every column of the row.
                            progressMethod = null;

                            for (int c = 1; c <= Math.Max(colCount1, colCount2); c++)
                            {
                                // セルの値を、テキストに変換する
                                if (array1[r, c] == null)
                                {
                                    // Empty cells map to null; the same two texts feed the grid
                                    // display and the value comparison.
                                    cellText1 = null;
                                }
                                else
                                {
                                    cellText1 = array1[r, c].ToString();
                                }

                                if (array2[r, c] == null)
                                {
                                    cellText2 = null;
                                }
                                else
                                {
                                    cellText2 = array2[r, c].ToString();
                                }

                                if (progressMethod == null)
                                {
                                    progressMethod = delegate ()
                                    {
                                        // Grid cells are 0-based while Excel rows and columns
                                        // start at 1, hence r - 1 and c - 1.
                                        SyrevelGridCell cell = syrevelGrid1.GetCell(r - 1, c - 1);
                                        cell.Content = cellText1;

                                        cell = syrevelGrid2.GetCell(r - 1, c - 1);
                                        cell.Content = cellText2;
                                    };
                                }

                                // UI スレッドにメソッドの実行を委譲する
                                Dispatcher.Invoke(DispatcherPriority.Normal, progressMethod);

                                // 値を比較する場合
                                if (ViewModel.CompareValue && cellText1 != cellText2)
                                {
                                    // Each differing kind gives its own result, so a cell whose
                                    // value, formula and format all differ yields three results
                                    // with consecutive numbers. Number counts across all kinds and
                                    // sheets in the order differences are found.
                                    CompareResult result = new CompareResult
                                    {
                                        Number = resultNumber++,
                                        Type = CompareType.Value,
                                        SheetIndex = s,
                                        SheetName1 = sheet1.Name,
                                        SheetName2 = sheet2.Name,
                                        Address = sheet1.Cells[r, c].Address,
                                        Row = r,
                                        Column = c,
                                        Value1 = cellText1,
                                        Value2 = cellText2
                                    };

                                    result.Address = result.Address.Replace("$", "");

                                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                                    {
                                        ViewModel.CompareResults.Add(result);
                                    });
                                }

                                // 数式を比較する場合
                                if (ViewModel.CompareFormula)
                                {
                                    // Formula texts are compared only when at least one side
                                    // starts with "=", so two plain constants are never reported
                                    // as a formula difference. For example, "=A1+1" against
                                    // "=A1+2" is reported, while "5" against "6" is not.
                                    string formulaText1 = formulaArray1[r, c].ToString();
                                    string formulaText2 = formulaArray2[r, c].ToString();

                                    // 数式でない場合は除く
                                    if ((formulaText1.Length > 0 && formulaText1[0] == '=') ||
                                        (formulaText2.Length > 0 && formulaText2[0] == '='))
                                    {
                                        // 文字列が異なる場合
                                        if (formulaText1 != formulaText2)
                                        {
                                            CompareResult result = new CompareResult
                                            {
                                                Number = resultNumber++,
                                                Type = CompareType.Formula,
                                                SheetIndex = s,
                                                SheetName1 = sheet1.Name,
                                                SheetName2 = sheet2.Name,
                                                Address = sheet1.Cells[r, c].Address,
                                                Row = r,
                                                Column = c,
                                                Value1 = formulaText1,
                                                Value2 = formulaText2
                                            };

                                            result.Address = result.Address.Replace("$", "");

                                            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                                            {
                                                ViewModel.CompareResults.Add(result);
                                            });
                                        }
                                    }
                                }

                                // 書式を比較する場合
                                if (ViewModel.CompareFormat)
                                {
                                    // Number formats are read cell by cell through COM in the
                                    // locale's own notation, so this option adds two calls per
                                    // cell.
                                    string format1 = sheet1.Cells[r, c].NumberFormatLocal;
                                    string format2 = sheet2.Cells[r, c].NumberFormatLocal;

                                    if (format1 != format2)
                                    {
                                        CompareResult result = new CompareResult
                                        {
                                            Number = resultNumber++,
                                            Type = CompareType.Format,
                                            SheetIndex = s,
                                            SheetName1 = sheet1.Name,
                                            SheetName2 = sheet2.Name,
                                            Address = sheet1.Cells[r, c].Address,
                                            Row = r,
                                            Column = c,
                                            Value1 = format1,
                                            Value2 = format2
                                        };

                                        result.Address = result.Address.Replace("$", "");

                                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                                        {
                                            ViewModel.CompareResults.Add(result);
                                        });
                                    }
                                }
                            }
                        }
                    }
                }

                // Progress reaches 100 only after every sheet; an abort or error leaves the bar
                // where it stopped.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    progressBar1.Value = 100;
                });

                // リストビューの先頭の項目を選択する
                if (lvwResults.Items.Count > 0)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                    {
                        // SelectionChanged shows that result's sheet, or hides all for a sheet
                        // that one book lacks.
                        lvwResults.SelectedIndex = 0;
                    });
                }

                // ストップウォッチ計測を終了する
                stopwatch.Stop();

                // The count covers all result kinds, missing-sheet entries included; e.g. 12
                // results after 3.4567 seconds read as 12 and 3.457.
                ViewModel.Message = string.Format("コンペアが完了しました。{0} 件の差分が見つかりました。({1:F3}秒)",
                    ViewModel.CompareResults.Count, stopwatch.Elapsed.TotalSeconds);
                // IsCompareCompleted is set only on this success path, and btnCompare_Click clears
                // it before each run.
                ViewModel.IsCompareCompleted = true;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // 中止された時は何もしない
            }
            catch (Exception ex)
            {
                // On any other failure the user is told and the method returns; the finally still
                // closes the books and clears IsComparing, but IsCompareCompleted stays false.
                string message = "コンペア中にエラーが発生しました。\n\n";

                message += ex.Message;

                MessageBox.Show(message, App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);

                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    // ボタンラベルを設定する
                    btnCompare.Content = "比較";
                });
                return;
            }
            finally
            {
                // ブックを閉じる
                if (book1 != null) book1.Close();
                // Closing in finally runs on success, error and abort alike, so the hidden Excel
                // instance does not keep the temp copies open.
                if (book2 != null) book2.Close();

                // IsComparing is cleared here on every exit, while the label reset below runs only
                // on success, since the error path returns and an abort is raised again after its
                // catch.
                ViewModel.IsComparing = false;
            }

            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                // ボタンラベルを設定する
                btnCompare.Content = "比較";
            });
        }

        /// <summary>
        /// 列番号を Excel 方式で返します。 
        /// </summary>
        /// <param name="columnIndex">列番号(1 開始)</param>
        /// <returns>Excel の列番号</returns>
        private static string GetColumnNumber(int columnIndex)
        {
            // Converts a 1-based column number to up to three letters by splitting the 0-based
            // index into base-26 digits whose leading letters run 1..26; e.g. 1 gives A, 27 gives
            // AA, 702 gives ZZ and 703 gives AAA.
            int col = columnIndex - 1;

            // 1 文字目
            int digit1 = (col / 26 - 1) / 26;

            string column1;

            // When digit1 is 0 this character is the one before A and the branch below discards
            // it. Integer division truncates toward zero, so col = 0 gives (0 - 1) / 26 = 0, while
            // col = 702 gives (27 - 1) / 26 = 1, the letter A.
            char ch = Convert.ToChar(65 + digit1 - 1);

            if (digit1 == 0)
            {
                column1 = "";
            }
            else
            {
                column1 = Convert.ToString(ch);
            }

            // 2 文字目
            int digit2 = col / 26 == 0 ? 0 : (col / 26 - 1) % 26 + 1;

            // digit2 is the middle letter, with 0 meaning none; e.g. col = 701 gives col / 26 = 26
            // and (26 - 1) % 26 + 1 = 26, the letter Z.
            ch = Convert.ToChar(65 + digit2 - 1);

            string column2;

            if (digit2 == 0)
            {
                column2 = "";
            }
            else
            {
                column2 = Convert.ToString(ch);
            }

            // 3 文字目
            int digit3 = col % 26;

            // The last letter is always present: col % 26 maps 0..25 to A..Z, e.g. col = 701 gives
            // 25, the letter Z.
            ch = Convert.ToChar(65 + digit3);

            string column3 = Convert.ToString(ch);

            return column1 + column2 + column3;
        }

        /// <summary>
        /// 指定されたインデックスの行を返す
        /// </summary>
        /// <param name="dataGrid">データグリッド</param>
        /// <param name="rowIndex">行番号</param>
        /// <returns>行</returns>
        private DataGridRow GetDataGridRow(DataGrid dataGrid, int rowIndex)
        {
            // 指定の行を取得する
            var row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;

            // ContainerFromIndex returns null for rows the virtualizing panel has not generated;
            // after UpdateLayout and ScrollIntoView the container exists and is fetched again.
            if (row == null)
            {
                // 指定行が表示されていない場合は、強制的にスクロールして表示させる
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }

            return row;
        }

        /// <summary>
        /// シートを指定のインデックスに設定する
        /// </summary>
        /// <param name="sheetIndex">シートインデックス</param>
        private void SelectSheet(int sheetIndex)
        {
            // Indices are 0-based into both grid lists, and -1 means no pair is shown. Only the
            // previously shown pair is hidden, so at most one pair is visible, and choosing the
            // same index again changes nothing.
            if (sheetIndex != _SelectedSheetIndex)
            {
                if (_SelectedSheetIndex != -1)
                {
                    _GridList1[_SelectedSheetIndex].Visibility = Visibility.Hidden;
                    _GridList2[_SelectedSheetIndex].Visibility = Visibility.Hidden;
                }

                _GridList1[sheetIndex].Visibility = Visibility.Visible;
                _GridList2[sheetIndex].Visibility = Visibility.Visible;
            }

            _SelectedSheetIndex = sheetIndex;
        }

        /// <summary>
        /// シートの選択を解除する
        /// </summary>
        private void UnselectSheet()
        {
            // Used for results whose sheet exists in only one book, which have no grids.
            if (_SelectedSheetIndex != -1)
            {
                _GridList1[_SelectedSheetIndex].Visibility = Visibility.Hidden;
                _GridList2[_SelectedSheetIndex].Visibility = Visibility.Hidden;
            }

            _SelectedSheetIndex = -1;
        }

        private void btnBrowse1_Click(object sender, RoutedEventArgs e)
        {
            // ファイル選択ダイアログを開く
            OpenFileDialog dlg = new OpenFileDialog();

            // The filter offers the three extensions btnCompare_Click accepts, plus all files; a
            // file picked under all files is still rejected there unless its extension matches.
            dlg.Filter = "Excel ファイル(*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls|すべてのファイル(*.*)|*.*";

            // OK をクリックした時
            if (dlg.ShowDialog() == true)
            {
                // The chosen path replaces the first file path; btnBrowse2_Click sets the second
                // the same way.
                ViewModel.FilePath1 = dlg.FileName;
            }
        }

        private void btnBrowse2_Click(object sender, RoutedEventArgs e)
        {
            // ファイル選択ダイアログを開く
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Excel ファイル(*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls|すべてのファイル(*.*)|*.*";

            // OK をクリックした時
            if (dlg.ShowDialog() == true)
            {
                ViewModel.FilePath2 = dlg.FileName;
            }
        }

        /// <summary>
        /// 比較を開始する
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void btnCompare_Click(object sender, RoutedEventArgs e)
        {
            // 比較中にクリックされたら、キャンセル処理を行って終了する
            if (ViewModel.IsComparing)
            {
                // The same button starts and cancels a compare, and its label reads as cancel
                // while one runs.
                CancelCompare();
                return;
            }

            // 結果のコレクションをクリアする
            ViewModel.CompareResults.Clear();

            // 過去に比較したグリッドを削除する
            _GridList1.ForEach((grid) => { gridSheetContainer.Children.Remove(grid); });
            // Old grids are removed from the container as well as from the lists, so each compare
            // starts with no grids shown.
            _GridList2.ForEach((grid) => { gridSheetContainer.Children.Remove(grid); });

            _GridList1.Clear();
            _GridList2.Clear();
            // -1 marks no visible pair, so the first SelectSheet after this compare does not try
            // to hide a removed grid.
            _SelectedSheetIndex = -1;

            // プログレスバーを初期化する
            progressBar1.Value = 0;

            // 比較完了フラグを、false に設定する
            ViewModel.IsCompareCompleted = false;

            // 入力値を検証する
            string path1 = ViewModel.FilePath1;
            string path2 = ViewModel.FilePath2;

            // File.Exists returns false for a null or empty path, so an empty path box ends here
            // with this message.
            if (!File.Exists(path1))
            {
                MessageBox.Show("1つ目のExcelファイルが存在しません。ファイル名を確認して下さい。",
                    App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            if (!File.Exists(path2))
            {
                MessageBox.Show("2つ目のExcelファイルが存在しません。ファイル名を確認して下さい。",
                    App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            if (string.IsNullOrEmpty(path1))
            {
                MessageBox.Show("変換前ファイルが指定されていません。",
                    App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            // 参照ダイアログが示す拡張子を、大文字・小文字を区別せずに両方のファイルで確認する
            string[] extensions = { ".xls", ".xlsx", ".xlsm" };

            // The extension is lowercased before the lookup, e.g. "Book.XLSM" gives ".xlsm" and
            // passes, while "data.csv" fails.
            if (!extensions.Contains(Path.GetExtension(path1).ToLowerInvariant()) || !extensions.Contains(Path.GetExtension(path2).ToLowerInvariant()))
            {
                MessageBox.Show("Excel 形式のファイルを指定してください。",
                    App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            // ブックが変更された場合、以前のシート選択は使わずにすべてのシートを比較する
            if (ViewModel.IsBookModified)
            {
                // IsBookModified is set by the constructor and by either path box changing, and it
                // is cleared only after btnSelectSheet_Click reads sheet names; so selections made
                // for other files are dropped here.
                _SheetSelections.Clear();
            }

            // ステータスバーにメッセージを表示する
            ViewModel.Message = "コンペアを実行しています...";

            // コンペア開始フラグを、true に設定する
            ViewModel.IsComparing = true;

            // ボタンラベルを設定する
            btnCompare.Content = "キャンセル";

            // 比較には時間が掛かるので、別スレッドで実行する
            _CompareThread = new Thread(CompareBookThread);

            // The worker drives Excel through COM and is made single-threaded apartment, which has
            // to be set before Start; the lower priority keeps the UI thread ahead of it.
            _CompareThread.SetApartmentState(ApartmentState.STA);
            _CompareThread.Priority = ThreadPriority.BelowNormal;

            _CompareThread.Start();
        }

        private void txtFile1_Drop(object sender, DragEventArgs e)
        {
            // Only the first path of a multi-file drop is used, and a drop without file data is
            // ignored.
            string[] data = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (data != null && data.Length > 0)
            {
                ViewModel.FilePath1 = data[0];
            }
        }

        private void txtFile2_Drop(object sender, DragEventArgs e)
        {
            string[] data = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (data != null && data.Length > 0)
            {
                ViewModel.FilePath2 = data[0];
            }
        }

        /// <summary>
        /// テキストボックスのドラッグオーバーイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void txtFile1_PreviewDragOver(object sender, DragEventArgs e)
        {
            // ファイルのドロップ時はイベントをキャンセルする
            e.Handled = e.Data.GetData(DataFormats.FileDrop) != null;
        }

        /// <summary>
        /// テキストボックスのドラッグオーバーイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void txtFile2_PreviewDragOver(object sender, DragEventArgs e)
        {
            // ファイルのドロップ時はイベントをキャンセルする
            e.Handled = e.Data.GetData(DataFormats.FileDrop) != null;
        }

        /// <summary>
        /// 選択行が変更された時に発生するイベント
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベント引数</param>
        private void lvwResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // オブジェクトが存在したら背景色を白にする
            if (_SelectedCell1 != null)
            {
                // The cells highlighted for the previous result are reset first, even when the new
                // selection is empty or its sheet has no grids.
                _SelectedCell1.Background = Brushes.White;
            }

            if (_SelectedCell2 != null)
            {
                _SelectedCell2.Background = Brushes.White;
            }

            // 選択項目を取得する
            ListView listView = sender as ListView;
            // SelectedItem is null when the list is emptied, e.g. by CompareResults.Clear at the
            // start of a compare, and the method stops there.
            CompareResult result = listView.SelectedItem as CompareResult;

            if (result == null)
            {
                return;
            }

            // Sheet names are shown even for missing-sheet results, where one side holds the
            // not-present text.
            ViewModel.SelectedSheetName1 = result.SheetName1;
            ViewModel.SelectedSheetName2 = result.SheetName2;

            // SheetIndex is 1-based, and grids exist only for indices both books share. An index
            // past either list therefore marks a missing-sheet result, whose Row and Column of 0
            // address no cell.
            if (result.SheetIndex > _GridList1.Count || result.SheetIndex > _GridList2.Count)
            {
                UnselectSheet();
                return;
            }

            // 背景色を淡い緑にする
            var grid1 = _GridList1[result.SheetIndex - 1];
            // Row and Column are 1-based Excel positions, while the grids are 0-based.
            var cell1 = grid1.GetCell(result.Row - 1, result.Column - 1);

            cell1.Background = Brushes.LightGreen;
            grid1.SelectCell(result.Row - 1, result.Column - 1);

            _SelectedCell1 = cell1;

            var grid2 = _GridList2[result.SheetIndex - 1];
            var cell2 = grid2.GetCell(result.Row - 1, result.Column - 1);

            cell2.Background = Brushes.LightGreen;
            grid2.SelectCell(result.Row - 1, result.Column - 1);

            _SelectedCell2 = cell2;

            // The pair is shown after its cells are marked, and _SelectedCell1 and _SelectedCell2
            // keep the marked cells for the next reset.
            SelectSheet(result.SheetIndex - 1);
        }

        /// <summary>
        /// シート選択ボタンがクリックされた時に発生するイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void btnSelectSheet_Click(object sender, RoutedEventArgs e)
        {
            // ブックが修正されている場合はシート情報を再取得する
            if (ViewModel.IsBookModified)
            {
                // シート情報
                _SheetSelections.Clear();

                // Names are read from the selected files themselves, not the temp copies, opened
                // read-only in the shared Excel instance.
                Excel._Workbook book1 = null, book2 = null;

                try
                {
                    // Excel で開く
                    book1 = _Excel.Workbooks.Open(ViewModel.FilePath1, false, true);
                    book2 = _Excel.Workbooks.Open(ViewModel.FilePath2, false, true);

                    int sheetCount1 = book1.Worksheets.Count;
                    int sheetCount2 = book2.Worksheets.Count;
                    int maxSheetCount = Math.Max(sheetCount1, sheetCount2);

                    // One entry per index up to the larger sheet count, with an empty name on the
                    // side whose book is shorter; CompareBookThread reads the entry at s - 1 for
                    // sheet s.
                    for (int i = 1; i <= maxSheetCount; i++)
                    {
                        Excel._Worksheet sheet1 = i <= sheetCount1 ? (Excel._Worksheet)book1.Worksheets[i] : null;
                        Excel._Worksheet sheet2 = i <= sheetCount2 ? (Excel._Worksheet)book2.Worksheets[i] : null;

                        _SheetSelections.Add(new SheetSelection { Sheet1 = sheet1 != null ? sheet1.Name : "", Sheet2 = sheet2 != null ? sheet2.Name : "" });
                    }
                }
                catch (Exception ex)
                {
                    // On failure the method returns with the list already cleared and
                    // IsBookModified still true, so the next compare covers all sheets and the
                    // next click reads the names again.
                    MessageBox.Show("ブックが開けません。\n\n" + ex.Message, App.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                finally
                {
                    // ブックを閉じ、参照を解放する
                    if (book1 != null)
                    {
                        book1.Close();
                        book1 = null;
                    }
                    if (book2 != null)
                    {
                        book2.Close();
                        book2 = null;
                    }
                }

                // ブックが修正されているフラグを、false に設定する
                ViewModel.IsBookModified = false;
            }

            // シート選択ダイアログを開く
            SelectSheetDialog dlg = new SelectSheetDialog();

            // The dialog edits clones, so Cancel leaves _SheetSelections untouched; on OK the
            // edited items are copied back as fresh clones.
            _SheetSelections.ForEach(item => { dlg.SheetSelections.Add(item.Clone() as SheetSelection); });

            // OK をクリックしたら、選択情報を更新する
            if (dlg.ShowDialog() == true)
            {
                _SheetSelections.Clear();

                dlg.SheetSelections.ForEach(item => { _SheetSelections.Add(item.Clone() as SheetSelection); });
            }
        }

        /// <summary>
        /// ウィンドウがロードされた時に発生するイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The single Excel instance is created here and kept hidden; comparing, sheet
                // selection and export open their workbooks in it, and Window_Closed quits it.
                _Excel = new Microsoft.Office.Interop.Excel.Application();
                _Excel.Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Excelの起動に失敗しました。エクセルコンプを終了します。\n\n" + ex.Message, App.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // The app shuts down when Excel cannot be started, since comparing, sheet
                // selection and export all need the instance.
                App.Current.Shutdown();
            }
        }

        /// <summary>
        /// ウィンドウが閉じらた時に発生するイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Excel を終了する
            if (_Excel != null)
            {
                // Window_Closing cancels a running compare before the window may close, so the
                // worker has closed its books by the time Excel quits here.
                _Excel.Quit();
            }

            // テンポラリファイルを削除する
            if (!string.IsNullOrEmpty(ViewModel.TempFilePath1) && File.Exists(ViewModel.TempFilePath1))
            {
                File.Delete(ViewModel.TempFilePath1);
            }

            if (!string.IsNullOrEmpty(ViewModel.TempFilePath2) && File.Exists(ViewModel.TempFilePath2))
            {
                File.Delete(ViewModel.TempFilePath2);
            }

            // ウィンドウの位置とサイズを保存する
            Config config = App.Current.Config;

            // Bounds are clamped before saving, e.g. Left = -30 is stored as 0 and a Width of 80
            // as 100; the int cast drops any fraction.
            config.MainWindowLeft = (int)Math.Max(Left, 0);
            config.MainWindowTop = (int)Math.Max(Top, 0);
            config.MainWindowWidth = (int)Math.Max(Width, 100);
            config.MainWindowHeight = (int)Math.Max(Height, 100);

            // 設定を保存する
            App.Current.SaveConfig();
        }

        /// <summary>
        /// Either path changing marks the books modified, so the next compare drops the sheet
        /// selection and the next sheet-selection click reads names again.
        /// </summary>
        private void txtFile1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // フラグを設定する
            ViewModel.IsBookModified = true;
        }

        private void txtFile2_TextChanged(object sender, TextChangedEventArgs e)
        {
            // フラグを設定する
            ViewModel.IsBookModified = true;
        }

        /// <summary>
        /// アバウトダイアログをクリックした時
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベント引数</param>
        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            // ダイアログを開く
            AboutDialog dialog = new AboutDialog(App.Name, App.Version);

            dialog.ShowDialog();
        }

        /// <summary>
        /// ウィンドウが閉じている時に発生するイベントを処理する
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 比較を実行中の場合は、キャンセルしてからウィンドウを閉じることを確認する
            if (ViewModel.IsComparing)
            {
                // On OK, CancelCompare aborts and joins the worker before closing goes on;
                // otherwise e.Cancel keeps the window open and the compare running.
                if (MessageBox.Show("比較を実行中です。中断してアプリを終了しますか?", App.Name,
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    CancelCompare();
                }
                else
                {
                    // ウィンドウを閉じない
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Excel エクスポートボタンがクリックされた時に発生するイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベント引数</param>
        private void btnExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog { Filter = "Excel ファイル(*.xlsx;*.xls)|*.xlsx;*.xls|すべてのファイル(*.*)|*.*", FileName = "比較結果" };

            // OK をクリックした時
            if (sfd.ShowDialog() == true)
            {
                // The result book is created in the shared hidden Excel instance and is closed
                // without saving in the finally, after SaveAs has written it.
                Excel.Workbook book = _Excel.Workbooks.Add();

                try
                {
                    // シートを追加する
                    Excel._Worksheet sheet = book.Worksheets.Add();

                    sheet.Name = "比較結果";

                    // 余計なシートを削除する
                    while (book.Worksheets.Count > 1)
                    {
                        // The added sheet is inserted before the active one and so comes first;
                        // deleting index 2 until one sheet remains leaves only it, however many
                        // sheets a new book starts with.
                        book.Worksheets[2].Delete();
                    }

                    // 見出しを記入する
                    sheet.Cells[1, 1].Value = "差分番号";
                    sheet.Cells[1, 2].Value = "シート番号";
                    sheet.Cells[1, 3].Value = "シート名1";
                    sheet.Cells[1, 4].Value = "シート名2";
                    sheet.Cells[1, 5].Value = "アドレス";
                    sheet.Cells[1, 6].Value = "種別";
                    sheet.Cells[1, 7].Value = "ブック1の値";
                    sheet.Cells[1, 8].Value = "ブック2の値";

                    // ヘッダの行を水色にする
                    Excel.Range header = sheet.Range[sheet.Cells[1, 1], sheet.Cells[1, 8]];

                    ExcelHelper.SetHorizontalAlignment(header, HorizontalAlignment.Center);
                    // Column F holds the result type, so the whole column is centred along with
                    // the header row.
                    ExcelHelper.SetHorizontalAlignment(sheet.Range["F:F"], HorizontalAlignment.Center);

                    // 列の折り返しと幅を設定する
                    sheet.Range["C:D"].WrapText = true;
                    sheet.Range["G:H"].WrapText = true;
                    // Fixed widths of 16 for the sheet-name columns and 24 for the value columns,
                    // together with wrapping, make long texts grow rows instead of columns.
                    sheet.Range["C:D"].ColumnWidth = 16;
                    sheet.Range["G:H"].ColumnWidth = 24;

                    header.Interior.ColorIndex = 35;

                    // 全体に罫線を引く
                    Excel.Range table = sheet.Range[sheet.Cells[1, 1], sheet.Cells[1 + ViewModel.CompareResults.Count, 8]];

                    // The table spans the header plus one row per result, e.g. 3 results give
                    // A1:H4; borders are drawn on that range before the values are written.
                    ExcelHelper.SetEdgeBoldLine(table);
                    ExcelHelper.SetInsideContinuousLine(table);
                    ExcelHelper.SetBottomDoubleLine(header);

                    // フォントを設定する
                    table.Font.Name = "ＭＳ ゴシック";

                    // 値を書き込む
                    for (int i = 0; i < ViewModel.CompareResults.Count; i++)
                    {
                        CompareResult result = ViewModel.CompareResults[i];

                        // テキスト値を設定する
                        string value1 = null, value2 = null;

                        if (result.Value1 != null)
                        {
                            value1 = result.Value1.ToString();
                        }

                        if (result.Value2 != null)
                        {
                            value2 = result.Value2.ToString();
                        }

                        // A value starting with "=" gets a leading apostrophe so Excel keeps it as
                        // text instead of evaluating it; e.g. "=SUM(A1:A3)" is written as
                        // "'=SUM(A1:A3)" and shown without the apostrophe.
                        if (value1 != null && value1.Length >= 1 && value1[0] == '=')
                        {
                            value1 = "'" + value1;
                        }

                        if (value2 != null && value2.Length >= 1 && value2[0] == '=')
                        {
                            value2 = "'" + value2;
                        }

                        // Row 1 holds the headers, so result i goes to row 2 + i.
                        sheet.Cells[2 + i, 1].Value = result.Number;
                        sheet.Cells[2 + i, 2].Value = result.SheetIndex;
                        sheet.Cells[2 + i, 3].Value = result.SheetName1;
                        sheet.Cells[2 + i, 4].Value = result.SheetName2;
                        sheet.Cells[2 + i, 5].Value = result.Address;
                        sheet.Cells[2 + i, 6].Value = result.DisplayType;
                        sheet.Cells[2 + i, 7].Value = value1;
                        sheet.Cells[2 + i, 8].Value = value2;
                    }

                    // 1行目に行固定枠を設定する
                    ExcelHelper.FreezeRow(sheet, 1);

                    // セルを選択する
                    sheet.Range["A1"].Select();

                    // 名前を付けて保存する
                    book.SaveAs(sfd.FileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing
                        , Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                catch (Exception ex)
                {
                    // Errors from any Excel call here, SaveAs included, end in this handler; the
                    // finally still closes the book unsaved.
                    string message = "結果を保存中にエラーが発生しました。\n\n";

                    message += ex.Message;

                    MessageBox.Show(message, App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                finally
                {
                    // 保存されていないブックを閉じる
                    book.Close(false, Type.Missing, Type.Missing);
                }
            }
        }

        /// <summary>
        /// Help をクリックした時
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベント引数</param>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The address goes to the shell, which opens it with the default handler; any
                // failure to start is shown as a warning.
                Process.Start("http://www.vendor.example/Software/Desktop/ExcelCompManual.aspx");
            }
            catch (Exception ex)
            {
                MessageBox.Show("ヘルプを表示できませんでした。\n\n" + ex.Message, App.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
