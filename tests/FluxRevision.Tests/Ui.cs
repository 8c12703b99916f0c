using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// Runs the program's forms in a message loop on the test thread: Run starts an action, then
    /// runs the steps one per timer tick, each until it returns true. What opens a modal dialog is
    /// posted (Post, Click), so that the timer keeps ticking inside the dialog's own loop.
    /// </summary>
    static class Ui
    {
        static Form host;

        public static void Run(Action start, params Func<bool>[] steps)
        {
            Exception error = null;
            bool done = false;
            int step = 0, wait = 0;
            DateTime deadline = DateTime.Now.AddSeconds(90);
            using (host = new Form())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                IntPtr handle = host.Handle;
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    if (error != null)
                    {
                        // after a failure: until the loop of Run itself ends
                        Application.ExitThread();
                        return;
                    }
                    try
                    {
                        if (DateTime.Now > deadline)
                            throw new TimeoutException("step " + step + " never done");
                        if (wait > 0)
                            wait--;
                        else if (step < steps.Length)
                        {
                            if (steps[step]()) { step++; wait = 2; }
                        }
                        else if (done)
                        {
                            timer.Stop();
                            Application.ExitThread();
                        }
                        else if (MessageText() != null)
                            throw new InvalidOperationException("unanswered message: " + MessageText());
                    }
                    catch (Exception e)
                    {
                        error = e;
                        for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                            Application.OpenForms[i].Close();
                    }
                };
                Post(delegate
                {
                    try { start(); }
                    catch (ObjectDisposedException) { } // Mono: MainForm closed itself in OnLoad
                    catch (Exception e) { error = e; }
                    done = true;
                });
                timer.Start();
                Application.Run();
            }
            if (error != null)
                throw new Exception("UI run failed: " + error.Message, error);
        }

        /// <summary>
        /// Opens the folder through MainForm as the user does, the folder dialog answered with OK
        /// on the folder that the settings file names, then runs the steps.
        /// </summary>
        public static void Session(string folder, MODE mode, params Func<bool>[] steps)
        {
            XmlHandler.interpolation_mode = mode;
            XmlHandler.minimum_number_of_points = 30;
            XmlHandler.path = folder;
            XmlHandler.BuildXML();
            List<Func<bool>> all = new List<Func<bool>>();
            all.Add(() => Click("OK"));
            all.AddRange(steps);
            Ui.Run(() => new MainForm().Show(), all.ToArray());
        }

        /// <summary>
        /// Opens the folder, starts the flux map as the list's hidden S button does, then runs
        /// the steps.
        /// </summary>
        public static void FluxMap(string folder, params Func<bool>[] steps)
        {
            List<Func<bool>> all = new List<Func<bool>>();
            all.Add(Listed);
            all.Add(delegate
            {
                Post(() => Call(List, "button1_Click", null, EventArgs.Empty));
                return true;
            });
            all.AddRange(steps);
            Session(folder, MODE.flux, all.ToArray());
        }

        public static ListForm List { get { return Open<ListForm>(); } }

        public static bool Listed()
        {
            return List != null;
        }

        public static void Post(Action action)
        {
            host.BeginInvoke(action);
        }

        /// <summary>
        /// Clicks the button with this text in the newest open form that has one.
        /// </summary>
        public static bool Click(string text)
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                Button b = FindButton(Application.OpenForms[i], text);
                if (b != null)
                {
                    Post(delegate { b.PerformClick(); });
                    return true;
                }
            }
            return false;
        }

        static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button && c.Text == text && c.Visible && c.Enabled)
                    return (Button)c;
                Button b = FindButton(c, text);
                if (b != null)
                    return b;
            }
            return null;
        }

        /// <summary>
        /// True while a message box with this text is open.
        /// </summary>
        public static bool Message(string text)
        {
            string open = MessageText();
            return open != null && open.Contains(text);
        }

        static string MessageText()
        {
            foreach (Form f in Application.OpenForms)
            {
                FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (string)field.GetValue(f);
            }
            return null;
        }

        /// <summary>
        /// Answers the open file dialog with this path.
        /// </summary>
        public static bool SaveAs(string path)
        {
            Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
            if (dialog.Text != "Save As")
                return false;
            foreach (Control c in dialog.Controls)
                if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                    c.Text = path;
            return Click("Save");
        }

        public static T Open<T>() where T : Form
        {
            foreach (Form f in Application.OpenForms)
                if (f is T)
                    return (T)f;
            return null;
        }

        public static T Get<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Calls a non-public method of the program or of a framework control, as a mouse, key or
        /// hidden button would.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static string[] Row(int index)
        {
            List<string> cells = new List<string>();
            foreach (ListViewItem.ListViewSubItem s in List.list.Items[index].SubItems)
                cells.Add(s.Text);
            return cells.ToArray();
        }

        public static List<string> Column(int column)
        {
            List<string> cells = new List<string>();
            for (int i = 0; i < List.list.Items.Count; i++)
                cells.Add(Row(i)[column]);
            return cells;
        }
    }

    /// <summary>
    /// The tests share the program's static settings, so they run one at a time in one collection;
    /// the settings file that XmlHandler keeps next to the running exe (here the test host) is
    /// removed at the end.
    /// </summary>
    [CollectionDefinition("program")]
    public class SharedSettings : ICollectionFixture<SharedSettings>, IDisposable
    {
        readonly string settings = Application.ExecutablePath.Substring(0, Application.ExecutablePath.Length - 3) + "xml";
        readonly bool existed;

        public SharedSettings()
        {
            existed = File.Exists(settings);
        }

        public void Dispose()
        {
            if (!existed)
                File.Delete(settings);
        }
    }

    static class Data
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "fluxrevision-tests");

        static Data()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        public static string Empty()
        {
            string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A fresh copy of a sample folder of data/, since the jobs rewrite the files.
        /// </summary>
        public static string Copy(string sample)
        {
            string dir = Empty();
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", sample)))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            return dir;
        }

        public static FM_Measure Parse(string folder, string file)
        {
            return FluxManagerParser.ParseFile(Path.Combine(folder, file));
        }

        /// <summary>
        /// A sample file of data/, read in place.
        /// </summary>
        public static Measure Sample(string sample, string file)
        {
            return new Measure(Parse(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", sample), file));
        }

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}

namespace FluxRevision.Tests
{
    /// <summary>
    /// Starts the built program as its own process on the display, as the user does, and finds
    /// and clicks its windows by their titles with xdotool.
    /// </summary>
    static class Desktop
    {
        /// <summary>
        /// A copy of the built exe in a new folder, so that its working copy and settings go there.
        /// </summary>
        public static string Install()
        {
            string exe = Path.Combine(Data.Empty(), "FluxRevision.exe");
            File.Copy(typeof(MainForm).Assembly.Location, exe);
            return exe;
        }

        public static Process Start(string exe, string proxy, string home = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"");
            info.UseShellExecute = false;
            info.EnvironmentVariables["http_proxy"] = proxy;
            if (home != null)
                info.EnvironmentVariables["HOME"] = home;
            return Process.Start(info);
        }

        public static string Window(string title, int seconds)
        {
            string found = null;
            Data.WaitFor(() => (found = Xdotool("search --onlyvisible --name \"^" + title.Replace(".", "\\.") + "$\"")) != "", seconds);
            return found == "" ? null : found.Split('\n')[0];
        }

        public static bool Click(string title)
        {
            string window = Window(title, 20);
            if (window != null)
                Xdotool("mousemove --window " + window + " 4 4 click 1");
            return window != null;
        }

        /// <summary>
        /// Ends what runs from this folder, the working copy included.
        /// </summary>
        public static void Stop(string exe)
        {
            Process.Start("pkill", "-f \"" + Path.GetDirectoryName(exe) + "\"").WaitForExit();
        }

        static string Xdotool(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process p = Process.Start(info);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Trim();
        }
    }
}
