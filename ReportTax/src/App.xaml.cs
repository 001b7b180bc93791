/*
 * Starts the application as a single instance and routes it to one of two windows based on
 * positional command-line arguments. If another process with the same name is running, it shows a
 * notice, tries to bring the other windows forward and shuts down. Otherwise it validates the
 * arguments and stores the database password, account id and year in SqlTool. It then builds the
 * shared account and user objects in Common and opens the report or search window as a modal
 * dialog. A validation or construction error is logged and shown, and the app shuts down after a
 * two-second pause.
 */
using ReportTax.Log;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace ReportTax
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Expected arguments: [0] function id BS or CX (either case), [1] three-digit account id
        /// such as 001, [2] four-digit year such as 2015, [3] user id, [4] PASSWORD=value, [5]
        /// optional dogId for BS. Too few arguments throw IndexOutOfRangeException inside the try,
        /// so they land in the same catch as the explicit checks.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var cur = System.Diagnostics.Process.GetCurrentProcess();
            // The list includes the current process itself, so a length above one means another
            // process with the same name is running.
            var arrPro = System.Diagnostics.Process.GetProcessesByName(cur.ProcessName);
            if (arrPro.Length > 1)
            {
                MessageBox.Show("已启用国税申报或申报查询！");
                for (int i = 0; i < arrPro.Length; i++)
                {
                    if (cur != arrPro[i])
                    {
                        Common.SetForegroundWindow(arrPro[i].MainWindowHandle);    //获取第一个实例的句柄  
                    }
                }
                App.Current.Shutdown();
                return;
            }
            // The argument list is logged before validation, with any argument starting with
            // PASSWORD= replaced by PASSWORD=*** so the database password stays out of the log.
            LoggerAdapter.Info("args:" + string.Join(",", e.Args.Select(a => a != null && a.StartsWith("PASSWORD=", StringComparison.Ordinal) ? "PASSWORD=***" : a)));
            try
            {
                string regstr = "^\\d{3}$";
                if (!Regex.IsMatch(e.Args[1], regstr))
                {
                    throw new Exception("Accid错误");
                }

                regstr = "^\\d{4}$";
                if (!Regex.IsMatch(e.Args[2], regstr))
                {
                    throw new Exception("accyear错误");
                }

                // Group 1 captures everything after PASSWORD=, possibly nothing; for example
                // PASSWORD=abc yields abc, and PASSWORD= yields an empty password.
                regstr = "^PASSWORD=(.*)$";
                if (!Regex.IsMatch(e.Args[4], regstr))
                {
                    throw new Exception("数据库密码错误");
                }
                Match mat = Regex.Match(e.Args[4], regstr);
                SqlTool.PWD = mat.Groups[1].ToString();

                // These are assigned before the account and user objects are built, because
                // UserObject's constructor queries the database through SqlTool.
                SqlTool.AccID = e.Args[1];
                SqlTool.AccYear = e.Args[2];

                Common.Account = new AccObject(e.Args[1]);
                Common.User = new UserObject(e.Args[3]);

                if ("BS" == (e.Args[0].ToUpper()))
                {
                    MainWindow w = new MainWindow();
                    if (e.Args.Length >= 6)
                    {
                        w.dogId = e.Args[5];
                    }
                    // ShowDialog blocks, so the startup handler does not return until the window
                    // is closed.
                    w.ShowDialog();
                }
                else if ("CX" == (e.Args[0].ToUpper()))
                {
                    SearchWindow w = new SearchWindow();
                    w.ShowDialog();
                }
                else
                {
                    throw new Exception("functionid错误");
                }
            }
            catch (Exception ex)
            {
                // Every validation exception and any error from building the shared objects or
                // windows ends here; the pause keeps the app alive briefly after the message box
                // is dismissed.
                LoggerAdapter.Error("启动异常：" + ex.Message);
                MessageBox.Show("参数错误！" + ex.Message);
                Thread.Sleep(2000);
                App.Current.Shutdown();
            }
        }
    }
}
