using DSkin.DirectUI;
using Newtonsoft.Json;
using ObdeDor.SystemMedical;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ObdeDor.Pages
{
    /// <summary>
    /// 系统体检: runs the health check off the UI thread and hands each step to the page; a finding
    /// at level 1 pops the robot's tip unless 免打扰 is on.
    /// </summary>
    public class medical : MiniBlinkPage
    {
        public medical()
        {
            this.Id = "medical";
        }

        [JSFunction]
        public void Command_Medical()
        {
            System_Medical check = new System_Medical();
            check.medicalmsg = s => this.Invoke(new Action(() =>
            {
                this.InvokeJS($"ng_medical.actions.schedule({JsonConvert.SerializeObject(s)})");
                if (s.level == 1 && s.name != (int)CheckName.Finish && !Usage_info.Do_not_disturb())
                {
                    Tip(check, s);
                }
            }));
            new Thread(check.Start) { IsBackground = true }.Start();
        }

        private static void Tip(System_Medical check, schedule s)
        {
            check.PopupTitle = ((CheckName)s.name).ToString();
            check.PopupText = s.infor;
            MiniPopup tip = new MiniPopup(s.infor);
            tip.fubaoshow += (o, e) =>
            {
                Form fm = Application.OpenForms["RallatixForm"];
                if (fm != null)
                {
                    fm.WindowState = FormWindowState.Normal;
                    fm.Activate();
                }
            };
            tip.Show();
        }
    }
}
