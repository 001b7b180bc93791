/*
 * Bindable search-criteria model for the search view. Each of its five setters stores the value
 * and raises a change notification named after its property, so bound controls refresh.
 */
using System;

namespace ReportTax.Models
{
    class SearchModel : NotifactionObject
    {
        private string _reportName;

        public string ReportName
        {
            get { return _reportName; }
            // The notification fires on every set, even with an unchanged value, and the name
            // string must match the property for the binding to update.
            set { _reportName = value; RaisePropertyChanged("ReportName"); }
        }
        /// <summary>
        /// Year is a full DateTime while Month is a string.
        /// </summary>
        private DateTime _year;

        public DateTime Year
        {
            get { return _year; }
            set { _year = value; RaisePropertyChanged("Year"); }
        }

        private string _month;

        public string Month
        {
            get { return _month; }
            set { _month = value; RaisePropertyChanged("Month"); }
        }

        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; RaisePropertyChanged("UserName"); }
        }

        private string _state;

        public string State
        {
            get { return _state; }
            set { _state = value; RaisePropertyChanged("State"); }
        }
    }
}
