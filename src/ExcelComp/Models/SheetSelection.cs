/*
 * A pair of sheet names, one from each book, with a Select flag that starts true and notifies only
 * when its value actually changes.
 */
using System;
using System.Linq;
using Syrevel.Models;

namespace ExcelComp.Models
{
    public class SheetSelection : ModelBase, ICloneable
    {
        private bool _Select;
        public bool Select
        {
            get { return _Select; }
            set
            {
                if (_Select != value)
                {
                    _Select = value;
                    NotifyPropertyChanged("Select");
                }
            }
        }

        public SheetSelection()
        {
            // This goes through the setter, which sees false become true and so calls
            // NotifyPropertyChanged during construction.
            Select = true;
        }

        public string Sheet1 { get; set; }
        public string Sheet2 { get; set; }

        /// <summary>
        /// Returns a new instance with the same flag and the same two name strings.
        /// </summary>
        public object Clone()
        {
            return new SheetSelection { Select = this.Select, Sheet1 = this.Sheet1, Sheet2 = this.Sheet2 };
        }
    }

}
