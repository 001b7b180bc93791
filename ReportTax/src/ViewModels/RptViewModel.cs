using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ReportTax.Models;

namespace ReportTax.ViewModels
{
    /// <summary>
    /// 申报状态: the filing states of the user's account for Period (YYYYMM, empty for every period).
    /// </summary>
    public class RptViewModel
    {
        public static string Period { get; set; }

        internal ObservableCollection<SearchModel> ReportList { get; } = new ObservableCollection<SearchModel>();

        public ICommand LoadDataCommand { get; }

        public RptViewModel()
        {
            LoadDataCommand = new RelayCommand(LoadData);
        }

        private void LoadData()
        {
            ReportList.Clear();
            Dictionary<string, string> status = MCPMethod.QueryMultiStatus(Common.User.CloudMobile, Common.User.CloudPwd, Period);
            if (status == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> kv in status)
            {
                ReportList.Add(new SearchModel
                {
                    ReportName = "增值税纳税申报表",
                    Year = new DateTime(int.Parse(kv.Key.Substring(0, 4)), 1, 1),
                    Month = kv.Key.Substring(4),
                    UserName = Common.User.UserName,
                    State = kv.Value
                });
            }
        }

        private class RelayCommand : ICommand
        {
            private readonly Action _execute;
            public RelayCommand(Action execute) { _execute = execute; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { _execute(); }
        }
    }
}
