/*
 * Checks that the help file beside the test assembly has the compiled help signature and holds the
 * help page's path.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class HelpTests
    {
        [Fact]
        public void TheHelpFileBesideTheProgramIsACompiledHelpFileWithThePage()
        {
            byte[] chm = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "E2LinkAndLoggerClientHelp.chm"));
            string text = Encoding.ASCII.GetString(chm);

            Assert.StartsWith("ITSF", text);
            Assert.Contains("/E2LinkAndLoggerClientHelp.html", text);
        }
    }
}
