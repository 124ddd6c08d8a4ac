/*
 * Runs the plugin end to end through the FrontHost executable in a child process, then checks what
 * the host prints and what the plugin's .config holds afterwards. Start passes user name "user"
 * and the given password, reads all output until exit, and loads the config from the Plugins
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using FrontHost;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts the plugin through the host example, in a process of its own: the host lays the
        /// plugin into its own folder and gives it its own .config.
        /// </summary>
        private static (string output, XmlDocument config) Start(string password)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var host = Path.Combine(folder, "FrontHost.exe");
            var arguments = $"user \"{password}\"";
            // Under Mono the host is launched through the mono executable; the Mono.Runtime type
            // resolves only on that runtime.
            var start = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", $"\"{host}\" {arguments}")
                : new ProcessStartInfo(host, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            string output;
            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, since waiting first could block
                // once the host fills the redirected pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            var config = new XmlDocument();
            config.Load(PluginRunner.ConfigurationFile(Path.Combine(folder, "Plugins", PluginRunner.PluginName)));
            return (output, config);
        }

        [Fact]
        public void EmptyPasswordStopsThePlugin()
        {
            var (output, _) = Start(string.Empty);

            Assert.Contains("[error] Plugin failed to start. Reinstall the plugin or contact vendor. Password is null or empty", output);
            Assert.Contains("[host] the plugin asked to be shut down", output);
        }

        [Fact]
        public void CredentialsStandEncryptedAfterTheStart()
        {
            var (_, config) = Start("secret");

            foreach (var name in new[] { "UserName", "Password" })
            {
                var value = config.SelectSingleNode($"//setting[@name='{name}']/value").InnerText;
                Assert.NotEqual(string.Empty, value);
                // Neither the plain password nor the user name may survive in the stored value.
                Assert.DoesNotContain(name == "Password" ? "secret" : "user", value);
                // Throws, failing the test, unless the stored value is valid Base64.
                Convert.FromBase64String(value);
            }
        }
    }
}
