using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace DBLibrary.Model
{
    /// <summary>
    /// StaffId is an identity column, so the database assigns it on insert. The card number rule
    /// accepts exactly ten digits, such as 0012345678, and rejects 12345678.
    /// </summary>
    [SugarTable("492db_t_staff")]
    public class t_staff : ViewModelBase
    {
        /// <summary>
        ///Staff ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int StaffId { get; set; }

        /// <summary>
        /// Staff name
        /// </summary>
        [SugarColumn(IsNullable = true)]
        [Required(ErrorMessage = "The staff name cannot be empty")]
        public string StaffName { get; set; }

        /// <summary>
        /// Staff gender
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int Sex { get; set; }

        /// <summary>
        ///Staff Age
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int Age { get; set; }

        /// <summary>
        ///Enable
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int Enable { get; set; }

        /// <summary>
        /// Staff code
        /// </summary>
        [SugarColumn(IsNullable = true)]
        [Required(ErrorMessage = "The staff number cannot be empty")]
        public string StaffNumber { get; set; }

        /// <summary>
        /// Staff card number
        /// </summary>
        [SugarColumn(IsNullable = true)]
        [Required(ErrorMessage = "The staff card number must be a 10 digit number")]
        [RegularExpression(@"^\d{10}$", ErrorMessage = "The staff card number must be a 10 digit number")]
        public string StaffCardNumber { get; set; }

        /// <summary>
        /// Identity number
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string IdentityNumber { get; set; }

        /// <summary>
        /// Role name
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string RoleName { get; set; }

        /// <summary>
        /// Department name
        /// </summary>
        [SugarColumn(IsNullable = true)]
        [Required(ErrorMessage = "The department name cannot be empty")]
        public string DepartmentName { get; set; }

        /// <summary>
        /// Schedule
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string Class { get; set; }

        /// <summary>
        /// Update time
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Checks the named property against its own validation attributes; the first message, or "" when valid
        /// </summary>
        protected override string StringValueValidate(string columnName)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateProperty(GetType().GetProperty(columnName).GetValue(this), new ValidationContext(this) { MemberName = columnName }, results);
            return results.Count > 0 ? results[0].ErrorMessage : "";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void InvokeOnPropertyChanged([CallerMemberName] string i_strPropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(i_strPropertyName));
        }
    }

    /// <summary>
    /// Base class, mainly used to validate input and report error messages
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void InvokeOnPropertyChanged([CallerMemberName] string i_strPropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(i_strPropertyName));
        }

        /// <summary>
        /// Holds the message from the most recent column check.
        /// </summary>
        private string strError;

        /// <summary>
        /// Excluded from table mapping so the validation state is never stored as a column.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Error
        {
            get { return strError; }
            // Only the indexer sets this, so Error always comes from StringValueValidate.
            private set
            {
                // Notifies only on change, so repeated checks with the same result raise no event.
                if (strError != value)
                {
                    strError = value;
                    InvokeOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The system automatically invokes the index getter to verify the validity
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string this[string columnName]
        {
            get
            {
                // Each read replaces Error with the result for this one column, so Error reflects
                // the last column checked, not the whole record.
                Error = StringValueValidate(columnName);
                return Error;
            }
        }

        /// <summary>
        /// Validation method
        /// </summary>
        protected virtual string StringValueValidate(string columnName)
        {
            // An empty string means the column is valid; derived classes override this to return a
            // message.
            return "";
        }
    }
}
