using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Every test shares one UI thread and the program's fixed temp files, so nothing runs in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Packing_Tool.Tests
{
    /// <summary>
    /// Runs the program's forms on one STA thread with a message loop, as Program.Main does, and
    /// answers the message boxes and dialogs they open, so no test waits for a person.
    /// </summary>
    public static class Harness
    {
        static Control marshal;
        static readonly Queue<DialogResult> messageAnswers = new Queue<DialogResult>();
        static readonly Queue<string> pathAnswers = new Queue<string>();
        static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Texts of the message boxes shown so far, oldest first.</summary>
        public static readonly List<string> Messages = new List<string>();

        static Harness()
        {
            // The program reads resource/user_config.cnf from the working directory and the rest of
            // resource/ from its own folder; both are this output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Mono's file dialogs open in the desktop folder and stop on an error box without it.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // The thread touches no static field of this class until the constructor has ended.
            var ready = new ManualResetEvent(false);
            Control ui = null;
            var thread = new Thread(() =>
            {
                Application.EnableVisualStyles();
                ui = new Control();
                IntPtr handle = ui.Handle;
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerOpenDialogs();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            marshal = ui;
            // The runner unloads the test domain at the end; the UI thread's loop ends first, so
            // the unload does not wait on it.
            AppDomain.CurrentDomain.DomainUnload += (s, e) =>
            {
                marshal.BeginInvoke((MethodInvoker)Application.ExitThread);
                thread.Join(5000);
            };
        }

        /// <summary>Runs f on the UI thread and returns its value; its exception is rethrown here.</summary>
        public static T OnUI<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            marshal.Invoke((MethodInvoker)(() => { try { result = f(); } catch (Exception e) { error = e; } }));
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public static void OnUI(Action a) => OnUI(() => { a(); return 0; });

        /// <summary>
        /// Makes the main window the way Program.Main does (with or without a starting file) and
        /// shows it. Message boxes it opens are answered and recorded in Messages.
        /// </summary>
        public static MainCode NewMainCode(string file = null)
        {
            return OnUI(() =>
            {
                Messages.Clear();
                MainCode m = file == null ? new MainCode() : new MainCode(file);
                m.Show();
                return m;
            });
        }

        /// <summary>The next message box gets this answer instead of its default button.</summary>
        public static void AnswerNextMessage(DialogResult answer) { lock (messageAnswers) messageAnswers.Enqueue(answer); }

        /// <summary>
        /// The next open/save file dialog or folder picker is answered with this path; null
        /// cancels it. A dialog with no queued answer is cancelled.
        /// </summary>
        public static void AnswerNextDialog(string path) { lock (pathAnswers) pathAnswers.Enqueue(path); }

        /// <summary>Reads a private field of the form (a control, a list …) by name.</summary>
        public static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Any).GetValue(owner);
        }

        /// <summary>Calls a private method of the form on the UI thread, as its handler would run.</summary>
        public static object Call(object owner, string method, params object[] args)
        {
            MethodInfo m = owner.GetType().GetMethods(Any).First(x => x.Name == method && x.GetParameters().Length == args.Length);
            return OnUI(() =>
            {
                try { return m.Invoke(owner, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            });
        }

        /// <summary>
        /// Waits up to a minute, with the UI thread free, until 'count' message boxes have been
        /// shown and none is open: how a background job's completion box is awaited.
        /// </summary>
        public static void WaitForMessages(int count)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!OnUI(() => Messages.Count >= count && !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm")))
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60), "waited for " + count + " message boxes; seen: " + string.Join(" | ", Messages));
                Thread.Sleep(50);
            }
        }

        /// <summary>Opens a file through the program's own dispatcher, GetFile.</summary>
        public static void Open(MainCode m, string path) => Call(m, "GetFile", path);

        /// <summary>
        /// A new main window that opens the file 'name', written to a new temp folder with the
        /// bytes make gives for that window; returns the window and the file's path.
        /// </summary>
        public static (MainCode, string) OpenNew(Func<MainCode, byte[]> make, string name)
        {
            MainCode m = NewMainCode();
            string path = Path.Combine(TempDir(), name);
            File.WriteAllBytes(path, make(m));
            Open(m, path);
            return (m, path);
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pt-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A click runs after this tick has ended, so a box it opens is answered by a later tick.
        static void Later(MethodInvoker click) => marshal.BeginInvoke(click);

        static object Field(object owner, string name) => owner.GetType().BaseType.GetField(name, Any)?.GetValue(owner) ?? owner.GetType().GetField(name, Any).GetValue(owner);

        static readonly HashSet<Form> seen = new HashSet<Form>(), answered = new HashSet<Form>();

        static void AnswerOpenDialogs()
        {
            List<Form> open = Application.OpenForms.Cast<Form>().ToList();
            seen.IntersectWith(open);
            answered.IntersectWith(open);
            foreach (Form form in open)
            {
                Type type = form.GetType();
                // A dialog is answered one tick after it appears, once its modal loop has begun;
                // an answer given before that is reset by ShowDialog.
                if (seen.Add(form) || answered.Contains(form)) continue;
                if (type.Name == "MessageBoxForm")
                {
                    answered.Add(form);
                    lock (Messages) Messages.Add((string)type.GetField("msgbox_text", Any).GetValue(form));
                    lock (messageAnswers)
                    {
                        if (messageAnswers.Count > 0) form.DialogResult = messageAnswers.Dequeue();
                        else Later(((Button[])type.GetField("buttons", Any).GetValue(form))[0].PerformClick);
                    }
                }
                else if (type.Name == "DialogForm")
                {
                    answered.Add(form);
                    object dialog = type.GetField("owner", Any).GetValue(form);
                    string path;
                    lock (pathAnswers) path = pathAnswers.Count > 0 ? pathAnswers.Dequeue() : null;
                    if (path == null) { form.DialogResult = DialogResult.Cancel; continue; }
                    // The path goes where a person would type it, then the dialog's own OK button.
                    if (dialog is FileDialog) ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                    else ((FolderBrowserDialog)dialog).SelectedPath = path;
                    Later(((Button)Field(dialog, dialog is FileDialog ? "openSaveButton" : "okButton")).PerformClick);
                }
            }
        }
    }
}
