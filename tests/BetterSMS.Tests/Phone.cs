using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterSMS.Tests
{
    /// <summary>
    /// The phone the tests run the program on: device data written by the test, and one UI thread
    /// with a message loop, where the program's code runs as it does on the phone.
    /// </summary>
    static class Phone
    {
        static Control ui;
        static string dir;

        /// <summary>
        /// The program's own class Program (internal), reached by reflection.
        /// </summary>
        public static readonly Type Program = typeof(GlobalOptions).Assembly.GetType("BetterSMS.Program");

        /// <summary>
        /// The program's strings (Program.lang).
        /// </summary>
        public static LocalString Lang
        {
            get { return (LocalString)Program.GetField("lang").GetValue(null); }
            set { Program.GetField("lang").SetValue(null, value); }
        }

        /// <summary>
        /// On the UI thread: the globals the program sets first at its start (screen, DPI, image
        /// assemblies), once.
        /// </summary>
        public static void InitGlobals()
        {
            if (Program.GetField("imageHiLowAssembly").GetValue(null) == null)
                Program.GetMethod("InitGlobals", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        /// <summary>
        /// On the UI thread: opens the program's session on the device data and loads the
        /// conversation list, as the main screen does.
        /// </summary>
        public static MyContactCollection Session()
        {
            OutlookSession outlook = new OutlookSession();
            Program.GetField("outlook").SetValue(null, outlook);
            SysMessFolders.Init(outlook.SmsAccount);
            MyContactCollection list = new MyContactCollection();
            list.LoadFromSystem(new ProgressBar(), new Label());
            return list;
        }

        static Phone()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            // The thread sets a local: a static field would wait for this constructor to end.
            Thread thread = new Thread(delegate ()
            {
                control = new Control();
                IntPtr handle = control.Handle;
                ready.Set();
                // Not Application.Run: the program's own Main opens its message loop on this thread.
                while (true)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            ui = control;
        }

        /// <summary>
        /// Starts the program's own Main on the UI thread; the check tells when it has ended.
        /// </summary>
        public static Func<bool> Start()
        {
            MethodInfo main = Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return Post(delegate () { main.Invoke(null, null); });
        }

        /// <summary>
        /// Presses a soft key of the form's menu, as the user does.
        /// </summary>
        public static void SoftKey(Form form, int index)
        {
            Run(delegate () { form.Menu.MenuItems[index].PerformClick(); });
        }

        /// <summary>
        /// Runs f on the UI thread and hands back its result or its exception.
        /// </summary>
        public static T Run<T>(Func<T> f)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            ui.Invoke((MethodInvoker)delegate
            {
                try { result = f(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            });
            if (error != null)
                error.Throw();
            return result;
        }

        public static void Run(Action a)
        {
            Run(delegate () { a(); return 0; });
        }

        /// <summary>
        /// Starts a on the UI thread and returns at once, so that the test can work on the forms
        /// it opens; the returned check tells when a has finished and hands on its exception.
        /// </summary>
        public static Func<bool> Post(Action a)
        {
            bool done = false;
            ExceptionDispatchInfo error = null;
            ui.BeginInvoke((MethodInvoker)delegate
            {
                try { a(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done = true;
            });
            return delegate ()
            {
                if (error != null)
                    error.Throw();
                return done;
            };
        }

        /// <summary>
        /// The visible open form whose type has this name (a MessageBox is a MessageBoxForm), or null.
        /// </summary>
        public static Form Open(string typeName)
        {
            return Run(delegate ()
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == typeName && f.Visible)
                        return f;
                return null;
            });
        }

        /// <summary>
        /// The visible form of that type, once it shows.
        /// </summary>
        public static Form Window(string typeName, int milliseconds = 5000)
        {
            Form f = null;
            Assert.True(WaitFor(() => (f = Open(typeName)) != null, milliseconds), typeName + " not shown");
            return f;
        }

        /// <summary>
        /// Lets the UI thread work (timers, store changes) until condition holds, checked on it.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Writes device data (the elements inside &lt;device&gt;, as in stubs/Device/sample-device.xml)
        /// to a new folder and points the stand-in at it.
        /// </summary>
        public static string Data(string elements)
        {
            dir = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "device.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<device>\n" + elements + "\n</device>\n");
            Environment.SetEnvironmentVariable("BETTERSMS_DEVICE", file);
            return file;
        }

        /// <summary>
        /// A new SMS from the phone network, as the stand-in takes it: a file in "incoming".
        /// </summary>
        public static void Incoming(string number, string body)
        {
            string incoming = Path.Combine(dir, "incoming");
            Directory.CreateDirectory(incoming);
            File.WriteAllText(Path.Combine(incoming, DateTime.Now.Ticks + ".txt"), number + "\n" + body);
        }
    }

    /// <summary>
    /// The run's first start of the program, before any test, as a user makes it: language and
    /// background, then the licence, accepted; About; then the main screen, closed. Every test
    /// begins behind the licence and the evaluation that begins here.
    /// </summary>
    public class FirstStart
    {
        public FirstStart()
        {
            Phone.Data("");
            Func<bool> finished = Phone.Start();
            Form picker = Phone.Window("LangSelectSmForm", 15000);
            Phone.SoftKey(picker, 0); // 1 English
            Phone.SoftKey(picker, 0); // 1 Black background
            Phone.SoftKey(Phone.Window("LicenseForm"), 0); // Accept
            Phone.SoftKey(Phone.Window("AboutForm"), 0);
            Form main = Phone.Window("MainContactForm", 15000);
            Phone.Run(main.Close);
            Assert.True(Phone.WaitFor(finished), "the first start did not end");
        }
    }

    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<FirstStart>
    {
    }
}
