using System;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows;

namespace ReportTax
{
    /// <summary>
    /// 申报 (BS): files the period's VAT cells for the account.
    /// </summary>
    public partial class MainWindow : Window
    {
        public string dogId;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            accountText.Text = "账套：" + Common.Account.AccID + " " + Common.Account.AccName + "（税号 " + Common.Account.TaxNo + "）";
            userText.Text = "操作员：" + Common.User.UserID + " " + Common.User.UserName;
            periodBox.Text = DateTime.Now.AddMonths(-1).ToString("yyyyMM");
        }

        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            string period = periodBox.Text.Trim();
            ExtraObject extra = new ExtraObject();
            try
            {
                if (!Regex.IsMatch(period, "^\\d{4}(0[1-9]|1[0-2])$"))
                {
                    throw new FormatException("申报期应为YYYYMM");
                }
                extra.vatFormFixedAssetsRow1Col1 = int.Parse(fixedAssets1Box.Text);
                extra.vatFormFixedAssetsRow1Col2 = int.Parse(fixedAssets2Box.Text);
                extra.vatForm4Row1Col2 = int.Parse(form4Box.Text);
                extra.vatForm2Row15Col1 = int.Parse(form2Box.Text);
            }
            catch (FormatException ex)
            {
                MessageBox.Show("输入错误！" + ex.Message);
                return;
            }
            string data = new JavaScriptSerializer().Serialize(extra);
            if (MCPMethod.Upload(Common.Account.TaxNo, Common.User.CloudMobile, Common.User.CloudPwd, period, data))
            {
                MessageBox.Show("申报成功！");
                Common.AliUpload(dogId);
            }
            else
            {
                MessageBox.Show("申报失败！");
            }
        }
    }
}
