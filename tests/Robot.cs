// Starts the robot through its own entry point (Program.Main, as `mono 服宝智能机器人.exe` does) in
// an application domain of its own, standing for its process: its folder is the domain's base
// directory (with the trailing separator a process has), and its statics start fresh. Read and
// OnUi run a non-capturing lambda inside that domain, on the robot's UI thread.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

static class Robot
{
    public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

    public class Session : IDisposable
    {
        internal AppDomain Domain;
        internal Host Host;
        public bool Started;
        public T Read<T>(Func<T> f) { return Host.Invoke(f); }
        /// <summary>Closes the robot's windows and unloads its domain, as the process would end.</summary>
        public void Dispose()
        {
            Host.Close();
            AppDomain.Unload(Domain);
        }
    }

    public class Host : MarshalByRefObject
    {
        Thread thread;
        Form main;

        public bool Start(string[] args)
        {
            var entry = typeof(ObdeDor.rallatixMain).Assembly.EntryPoint;
            // The named mutex the start takes lives as long as its process: here, until Main returns.
            thread = new Thread(() => { entry.Invoke(null, new object[] { args }); ObdeDor.Program.Run?.Dispose(); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            for (int i = 0; i < 300 && main == null && thread.IsAlive; i++)
            {
                Thread.Sleep(100);
                // Mono lists a form while its constructor still runs: wait until it is shown.
                Form f = Application.OpenForms["RallatixForm"];
                main = f != null && f.IsHandleCreated && f.Visible ? f : null;
            }
            return main != null;
        }

        public T Invoke<T>(Func<T> f)
        {
            return main == null ? f() : (T)main.Invoke(f);
        }

        public void Close()
        {
            if (main != null)
                main.Invoke(new Action(() => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); }));
            thread.Join(10000);
        }
    }

    /// <summary>
    /// Starts the robot with these arguments; Started is false when it ended without its main window.
    /// Waits for `until` (at most 30 s) once the window is up.
    /// </summary>
    public static Session Start(string[] args, Func<bool> until = null)
    {
        var setup = new AppDomainSetup { ApplicationBase = Dir, ConfigurationFile = Dir + "服宝智能机器人.exe.config" };
        var s = new Session { Domain = AppDomain.CreateDomain("robot", null, setup) };
        s.Host = (Host)s.Domain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
        s.Started = s.Host.Start(args);
        for (int i = 0; i < 300 && s.Started && until != null && !until(); i++) Thread.Sleep(100);
        return s;
    }

    /// <summary>Starts and closes the robot; true when its main window opened.</summary>
    public static bool Run(params string[] args)
    {
        using (var s = Start(args)) return s.Started;
    }
}
