using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace E2LinkAndLogger.Tests
{
    // Each test starts in a fresh working directory, as the program works in its current one
    public sealed class WorkDir : IDisposable
    {
        private readonly string old = Environment.CurrentDirectory;
        /// <summary>
        /// The GUID in the name keeps each test's directory apart from every other.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "e2lnl-" + Guid.NewGuid().ToString("N"));

        public WorkDir()
        {
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
            // This must come after the change of directory, so that the database is made inside
            // the new one.
            new frmLogin().Dispose(); // the program creates its database
        }

        public object Sql(string sql, params object[] values)
        {
            using (var con = new SqliteConnection("Data Source=" + Path + "/E2LinkAndLogger.mdb;Journal Mode=WAL"))
            {
                con.Open();
                var cmd = new SqliteCommand(sql, con);
                foreach (object v in values)
                    cmd.Parameters.Add(new SqliteParameter { Value = v });
                return cmd.ExecuteScalar();
            }
        }

        public void AddNoder(string username, string password, string remember, string server, DateTime logged, string cookie = "")
        {
            Sql("INSERT INTO Noders (username, e2password, rememberPassword, cookie, e2server, dateLogged) VALUES (?, ?, ?, ?, ?, ?)",
                username, password, remember, cookie, server, logged);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = old;
        }
    }

    // The E2 server stand-in, on port 80 as the Login window wants it
    public sealed class StandIn : IDisposable
    {
        public const string Url = "http://127.1/";
        public readonly E2Server.Server Server = new E2Server.Server(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.xml"));

        public StandIn()
        {
            Server.Start(80);
        }

        // Logs in through the Login window as a new profile, answering its questions, and returns the preferences frmParent makes
        public UserPreferences LogIn(string username, string password, params string[] answers)
        {
            var login = new frmLogin();
            login.cboUsername.Text = username;
            login.txtPassword.Text = password;
            Ui.Field<TextBox>(login, "txtServer").Text = Url;
            using (new MessageBoxes(answers.Length > 0 ? answers : new[] { "Yes", "No" }))
                Ui.Call(login, "cmdLogin_Click", login, EventArgs.Empty);
            return new UserPreferences(username, password);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    // Answers the message boxes that the code under test shows, in turn, and keeps their texts
    public sealed class MessageBoxes : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        private readonly Queue<string> answers;
        /// <summary>
        /// A WinForms timer, so the handler runs on the UI thread while a modal message box pumps
        /// messages.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        public MessageBoxes(params string[] answers)
        {
            this.answers = new Queue<string>(answers);
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms)
                    if (box.GetType().Name == "MessageBoxForm" && box.Visible && answers.Length > 0)
                    {
                        Texts.Add(Ui.Field<string>(box, "msgbox_text"));
                        string answer = this.answers.Count > 0 ? this.answers.Dequeue() : "OK";
                        // Only a button whose text equals the answer is clicked. If none matches,
                        // the answer is still used up and the box stays open, so the next tick
                        // records its text again and tries the next answer.
                        foreach (Button b in Ui.Field<Button[]>(box, "buttons"))
                            if (b != null && b.Text == answer)
                                b.PerformClick();
                        // At most one box is handled per tick.
                        break;
                    }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    public static class Ui
    {
        // The main window as frmParent_Load leaves it once a user has logged in
        public static frmParent Parent(UserPreferences prefs)
        {
            var parent = new frmParent();
            // Sets the private preferences directly, with no login and no Load run.
            parent.GetType().GetField("userPreferences", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(parent, prefs);
            return parent;
        }

        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        public static object Call(object form, string name, params object[] args)
        {
            // Only non-public instance methods are searched. The first one with the right name and
            // parameter count is invoked.
            return form.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(form, args);
        }

        // Acts on a dialog of the given type once the code under test shows it
        public static Timer OnShown<T>(Action<T> act) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is T && f.Visible)
                    {
                        // Stopping before act means the action runs once, even if the dialog stays
                        // open while act runs.
                        timer.Stop();
                        act((T)f);
                        break;
                    }
            };
            timer.Start();
            // The caller gets the timer back, so it can dispose of it if the dialog never appears.
            return timer;
        }

        // Pumps the window's messages until the condition holds, or fails after the deadline
        public static void WaitFor(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("The window did not finish in time");
                // DoEvents lets timers and event handlers run between checks, which come every 20
                // ms.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
