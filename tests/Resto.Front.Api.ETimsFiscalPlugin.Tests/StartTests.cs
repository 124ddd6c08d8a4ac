using System;
using System.IO;
using System.Xml;
using ETimsService;
using FrontHost;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class StartTests
    {
        /// <summary>As the host starts it: in its own folder, with its own .config.</summary>
        private static (string[] messages, bool isShutDown, XmlDocument config) Start(string password)
        {
            var folder = PluginRunner.LayPlugin(AppDomain.CurrentDomain.BaseDirectory, "user", password);
            string[] messages;
            bool isShutDown;
            using (var service = new ETimsServer(0, "user", password))
            {
                messages = PluginRunner.InOwnDomain(folder).Run(service.Url, out isShutDown);
            }

            var config = new XmlDocument();
            config.Load(PluginRunner.ConfigurationFile(folder));
            return (messages, isShutDown, config);
        }

        [Fact]
        public void EmptyPasswordStopsThePlugin()
        {
            var (messages, isShutDown, _) = Start(string.Empty);

            Assert.Contains(messages, x => x.EndsWith("Password is null or empty"));
            Assert.True(isShutDown);
        }

        [Fact]
        public void CredentialsStandEncryptedAfterTheStart()
        {
            var (_, _, config) = Start("secret");

            foreach (var name in new[] { "UserName", "Password" })
            {
                var value = config.SelectSingleNode($"//setting[@name='{name}']/value").InnerText;
                Assert.NotEqual(string.Empty, value);
                Assert.DoesNotContain(name == "Password" ? "secret" : "user", value);
                Convert.FromBase64String(value);
            }
        }
    }
}
