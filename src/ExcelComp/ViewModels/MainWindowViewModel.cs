/*
 * Binding state for a window that compares two Excel files. It holds the two paths, the chosen
 * sheet names, which aspects to compare, progress flags, a status message and the result list.
 * Properties with backing fields raise PropertyChanged only when the new value differs, so
 * assigning the same value again stays silent. The plain fields and auto-properties raise nothing.
 */
using Syrevel.ViewModels;
using ExcelComp.Models;
using System.Collections.ObjectModel;

namespace ExcelComp.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        private string _FilePath1;
        public string FilePath1
        {
            get { return _FilePath1; }
            set 
            {
                if (_FilePath1 != value)
                {
                    _FilePath1 = value;
                    NotifyPropertyChanged("FilePath1");
                }
            }
        }

        private string _FilePath2;
        public string FilePath2
        {
            get { return _FilePath2; }
            set 
            { 
                if (_FilePath2 != value)
                {
                    _FilePath2 = value; 
                    NotifyPropertyChanged("FilePath2"); 
                }
            }
        }

        /// <summary>
        /// A public field rather than a property, so it raises no notification and WPF bindings
        /// cannot target it.
        /// </summary>
        public bool IsBookModified;

        private bool _IsCompareCompleted;
        public bool IsCompareCompleted
        {
            get { return _IsCompareCompleted; }
            set 
            { 
                if (_IsCompareCompleted != value)
                {
                    _IsCompareCompleted = value; 
                    NotifyPropertyChanged("IsCompareCompleted"); 
                }
            }
        }

        private bool _IsComparing;
        public bool IsComparing
        {
            get { return _IsComparing; }
            set 
            { 
                if (_IsComparing != value)
                {
                    _IsComparing = value; 
                    NotifyPropertyChanged("IsComparing"); 
                }
            }
        }

        /// <summary>
        /// These auto-properties raise no notification, so a change made in code after the view has
        /// read them will not show on screen.
        /// </summary>
        public bool CompareValue { get; set; }
        public bool CompareFormula { get; set; }
        public bool CompareFormat { get; set; }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set 
            { 
                if (_Message != value)
                {
                    _Message = value;
                    NotifyPropertyChanged("Message"); 
                }

            }
        }

        private string _SelectedSheetName1;
        public string SelectedSheetName1
        {
            get { return _SelectedSheetName1; }
            set 
            { 
                if (_SelectedSheetName1 != value)
                {
                    _SelectedSheetName1 = value;
                    NotifyPropertyChanged("SelectedSheetName1"); 
                }
            }
        }

        private string _SelectedSheetName2;
        public string SelectedSheetName2
        {
            get { return _SelectedSheetName2; }
            set 
            { 
                if (_SelectedSheetName2 != value)
                {
                    _SelectedSheetName2 = value;
                    NotifyPropertyChanged("SelectedSheetName2"); 
                }
            }
        }

        /// <summary>
        /// Plain fields; changing them raises no notification.
        /// </summary>
        public string TempFilePath1;
        public string TempFilePath2;

        /// <summary>
        /// The collection itself notifies on add, remove and clear, so results can be appended
        /// without replacing it. Assigning a new collection to the property raises nothing, so a
        /// bound view keeps the old one.
        /// </summary>
        public ObservableCollection<CompareResult> CompareResults { get; set; }

        /// <summary>
        /// Starts with an empty result list and is set to compare values and formulas but not
        /// formats.
        /// </summary>
        public MainWindowViewModel()
        {
            CompareResults = new ObservableCollection<CompareResult>();

            CompareValue = true;
            CompareFormula = true;
            CompareFormat = false;
        }
    }
}
