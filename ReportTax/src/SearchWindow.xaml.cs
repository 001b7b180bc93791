using System.Windows;
using ReportTax.ViewModels;

namespace ReportTax
{
    /// <summary>
    /// 申报查询 (CX): the period goes to RptViewModel, DataWindow shows its list.
    /// </summary>
    public partial class SearchWindow : Window
    {
        public SearchWindow()
        {
            InitializeComponent();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            RptViewModel.Period = periodBox.Text.Trim();
            new DataWindow { Owner = this }.ShowDialog();
        }
    }
}
