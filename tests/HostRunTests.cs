/*
 * Runs Host.exe under mono in a private temp folder that holds copies of the host, the subassembly
 * and the proxy template, then checks the combined output and the exit code. Each test instance
 * gets its own folder from the constructor and loses it in Dispose, so a proxy built in one test
 * never carries over into another. The tests steer the proxy build by editing the template and by
 * setting its write time against that of the built proxy.
 */
namespace Subassembly.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Runs the host example in a fresh folder and process, as Civil 3D would load the subassembly.
    /// </summary>
    public class HostRunTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string Template => Path.Combine(folder, "ProxyDllTemplate.tpl");
        string ProxyDLL => Path.Combine(folder, "8ee423f4b08f4a6cb9d9b2f6ec35308a_Proxy.dll");

        public HostRunTests()
        {
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "Host.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Builds the expected output line for one call, which the tests compare with the trimmed
        /// output of a run of that method.
        /// </summary>
        static string Line(string method)
        {
            return "IND_Cut_Fill_ForRailEmabnkment." + method + " 8ee423f4b08f4a6cb9d9b2f6ec35308a.xaml 13.3.854.0";
        }

        string Run(string methods, int exitCode = 0)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "Host.exe") + "\" " + methods)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is read to its end, so a full stderr
                // pipe cannot stall the child while this side waits on stdout.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                Assert.True(exitCode == process.ExitCode, output);
                return output.Trim();
            }
        }

        [Theory]
        [InlineData("GetLogicalNames")]
        [InlineData("GetInputParameters")]
        [InlineData("GetOutputParameters")]
        [InlineData("Draw")]
        public void EachCallReachesTheCompiledProxy(string method)
        {
            Assert.Equal(Line(method), Run(method));
            Assert.True(File.Exists(ProxyDLL));
        }

        [Fact]
        public void ProxyIsRebuiltOnlyWhenTheTemplateIsNewer()
        {
            Run("Draw");
            // Appends " changed" inside the version text, so only a proxy rebuilt from this
            // template prints the changed line.
            File.WriteAllText(Template, File.ReadAllText(Template).Replace("%Version_Proxy%\"", "%Version_Proxy% changed\""));
            DateTime built = File.GetLastWriteTime(ProxyDLL);

            // The template is now an hour older than the proxy, so the old proxy must be reused
            // and must print the unchanged line.
            File.SetLastWriteTime(Template, built.AddHours(-1));
            Assert.Equal(Line("Draw"), Run("Draw"));

            File.SetLastWriteTime(Template, built.AddHours(1));
            Assert.Equal(Line("Draw") + " changed", Run("Draw"));
        }

        [Fact]
        public void ProxyThatDoesNotCompileOrLoadFailsTheRun()
        {
            File.WriteAllText(Template, "not C#");
            Assert.Contains("Failed to compile assembly from source!", Run("Draw", 1));

            // Corrupts the proxy, then dates the template older so the proxy is loaded as it is
            // rather than rebuilt.
            File.WriteAllText(ProxyDLL, "not a DLL");
            File.SetLastWriteTime(Template, File.GetLastWriteTime(ProxyDLL).AddHours(-1));
            Assert.Contains("Failed to load the proxy assembly", Run("Draw", 1));
        }

        [Fact]
        public void BuiltProxyIsLoadedWithoutTheTemplate()
        {
            Run("Draw");
            File.Delete(Template);
            Assert.Equal(Line("Draw"), Run("Draw"));
        }
    }
}
