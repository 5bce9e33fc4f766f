// Stand-in for the Windows shell behind Process.Start(file or URL) (ShellExecute), which opens a file or a
// link with the program the desktop gives it. Mono's own hand-off to xdg-open does not run here ("Access
// denied" for a file, "Cannot find the specified file" for a URL), so this hands it to xdg-open itself.
// Compiled into the program, it takes the place of System.Diagnostics.Process, of which the program calls
// only Start(string).
namespace System.Diagnostics
{
    public class Process
    {
        public static void Start(string fileName)
        {
            ProcessStartInfo open = new ProcessStartInfo("xdg-open", "\"" + fileName.Replace("\"", "%22") + "\"");
            open.UseShellExecute = false;
            typeof(ProcessStartInfo).Assembly.GetType("System.Diagnostics.Process").GetMethod("Start", new Type[] { typeof(ProcessStartInfo) }).Invoke(null, new object[] { open });
        }
    }
}
