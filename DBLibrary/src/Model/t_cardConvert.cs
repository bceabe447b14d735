/*
 * Maps one database row per staff card number, the primary key, to an optional virtual card number
 * through SqlSugar, and exposes a property-change event for bound views.
 */
using System.ComponentModel;
using SqlSugar;

namespace DBLibrary.Model
{
    [SugarTable("492db_t_cardConvert")]
    public class t_cardConvert : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name; the null-conditional call means
        /// nothing happens when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Staff card number
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string StaffCardNumber { get; set; }

        /// <summary>
        /// Virtual Card Number
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string VirtualCardNumber { get; set; }
    }
}
