// Stand-in for the Miniblink browser that DSkin hosts (a renderer, not rebuilt). It loads the
// res:// page from MiniblinkPInvoke.ResourceAssemblys and shows its text, makes each MiniBlinkPage
// of MiniblinkPInvoke.PageNameSpace, and offers a button per [JSFunction] with a text box per
// argument. Each script a page hands to InvokeJS and each property it changes is listed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DSkin.DirectUI.MiniblinkPInvoke
{
    /// <summary>The namespace the pages import.</summary>
    public static class NamespaceInfo
    {
        public const string Name = "DSkin.DirectUI.MiniblinkPInvoke";
    }
}

/// <summary>
/// Settings of the browser: the assemblies that res:// URLs name, and the namespace of the pages.
/// </summary>
public static class MiniblinkPInvoke
{
    public static Dictionary<string, Assembly> ResourceAssemblys { get; } = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
    public static string PageNameSpace { get; set; }
}

namespace DSkin.DirectUI
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JSFunction : Attribute { }

    /// <summary>A value from the page script; here the text typed for the argument.</summary>
    public class JsValue
    {
        readonly string text;
        public JsValue(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public class MiniBlinkPage
    {
        internal MiniblinkBrowser Browser;
        public string Id { get; set; }

        public void Invoke(Delegate method)
        {
            Browser.Invoke(method);
        }

        public void InvokeJS(string script)
        {
            Browser.Log("InvokeJS: " + script);
        }

        protected void OnPropertyChanged<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
        {
            field = value;
            Browser?.Log(GetType().Name + "." + propertyName + " = " + value);
        }
    }

    public class MiniblinkBrowser : Panel
    {
        readonly ListBox log = new ListBox { Dock = DockStyle.Bottom, Height = 160, HorizontalScrollbar = true, Name = "log" };
        readonly FlowLayoutPanel pagesPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        readonly TextBox source = new TextBox { Dock = DockStyle.Top, Height = 120, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Name = "source" };

        readonly List<string> lines = new List<string>();

        public List<MiniBlinkPage> Pages { get; } = new List<MiniBlinkPage>();

        /// <summary>What the list shows, kept at once whatever thread logs it.</summary>
        public IEnumerable<string> LogLines { get { lock (lines) return lines.ToList(); } }

        public MiniblinkBrowser()
        {
            Controls.Add(pagesPanel);
            Controls.Add(source);
            Controls.Add(log);
        }

        internal void Log(string line)
        {
            lock (lines) lines.Add(line);
            Show(line);
        }

        void Show(string line)
        {
            if (InvokeRequired) { BeginInvoke(new Action(() => Show(line))); return; }
            log.Items.Add(line);
            log.TopIndex = log.Items.Count - 1;
        }

        public void LoadUrl(string url)
        {
            Uri uri = new Uri(url);
            Assembly asm = global::MiniblinkPInvoke.ResourceAssemblys[uri.Host];
            string name = asm.GetManifestResourceNames().First(n => n.Equals(uri.Host + uri.AbsolutePath.Replace('/', '.'), StringComparison.OrdinalIgnoreCase));
            using (var reader = new StreamReader(asm.GetManifestResourceStream(name)))
                source.Text = reader.ReadToEnd().Replace("\r\n", "\n").Replace("\n", "\r\n");
            foreach (Type type in asm.GetTypes().Where(t => t.Namespace == global::MiniblinkPInvoke.PageNameSpace && typeof(MiniBlinkPage).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var page = (MiniBlinkPage)Activator.CreateInstance(type);
                page.Browser = this;
                Pages.Add(page);
                var box = new GroupBox { Text = page.Id ?? type.Name, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
                var rows = new FlowLayoutPanel { Location = new Point(6, 18), AutoSize = true, FlowDirection = FlowDirection.TopDown };
                foreach (MethodInfo m in type.GetMethods().Where(m => m.GetCustomAttributes(typeof(JSFunction), true).Any()))
                    rows.Controls.Add(FunctionRow(page, m));
                box.Controls.Add(rows);
                pagesPanel.Controls.Add(box);
            }
        }

        Control FunctionRow(MiniBlinkPage page, MethodInfo method)
        {
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            var boxes = method.GetParameters().Select(p => new TextBox { Width = 140, Name = p.Name }).ToList();
            var button = new Button { Text = method.Name, AutoSize = true, Name = method.Name };
            button.Click += (s, e) => Call(page, method, boxes.Select(b => b.Text).ToArray());
            row.Controls.Add(button);
            foreach (var b in boxes) { row.Controls.Add(new Label { Text = b.Name, AutoSize = true, Margin = new Padding(3, 6, 0, 0) }); row.Controls.Add(b); }
            return row;
        }

        /// <summary>Calls a page function as the page script would, each argument given as text.</summary>
        public object Call(MiniBlinkPage page, MethodInfo method, string[] args)
        {
            object[] values = method.GetParameters().Select((p, i) => p.ParameterType == typeof(JsValue) ? new JsValue(args[i]) : (object)args[i]).ToArray();
            Log("call " + page.GetType().Name + "." + method.Name + "(" + string.Join(", ", args) + ")");
            try
            {
                return method.Invoke(page, values);
            }
            catch (TargetInvocationException ex)
            {
                Log("error: " + ex.InnerException.Message);
                return null;
            }
        }
    }
}
