using System;
using System.IO;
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
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "e2lnl-" + Guid.NewGuid().ToString("N"));

        public WorkDir()
        {
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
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

    public static class Ui
    {
        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        public static void Call(object form, string name, params object[] args)
        {
            form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }

        // Pumps the window's messages until the condition holds, or fails after the deadline
        public static void WaitFor(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("The window did not finish in time");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
