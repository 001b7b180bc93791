/*
 * Shows report rows in a data grid. When the window loads, it runs the view model's load command,
 * binds the view model's report list to the grid, and numbers row headers from one.
 */
using ReportTax.Log;
using ReportTax.Models;
using ReportTax.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ReportTax
{
    /// <summary>
    /// DataWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DataWindow : Window
    {
        public RptViewModel rptvm;
        public DataWindow()
        {
            InitializeComponent();
            rptvm = new RptViewModel();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The load command is executed before ItemsSource is assigned, so the grid is bound to
            // the list as the command left it.
            rptvm.LoadDataCommand.Execute(null);
            this.datagrid.ItemsSource = rptvm.ReportList;
        }

        /// <summary>
        /// GetIndex is zero-based, so the first row shows 1 and the tenth shows 10.
        /// </summary>
        private void datagrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // 添加序列  
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
