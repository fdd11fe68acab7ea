/*
 * Runs the installer directly with LogicDir set in a fresh InstallContext, and points the per-user
 * configuration folder at a new temporary folder through XDG_CONFIG_HOME. xUnit builds a new
 * instance for each test, so every test gets its own folder, installer and state Hashtable, and
 * Dispose removes the folder. The tests check the usage line printed by Main, the XML settings
 * file that Install and Commit produce, truncation on a second Install, and that Rollback keeps
 * the file.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Xml;
using Xunit;

namespace C2CInstallerTests
{
    /// <summary>
    /// Drives the installer as its host does, with Application Data in a new temporary folder.
    /// Run with MONO_IOMAP=all so that the installer's backslash path resolves into its folder.
    /// </summary>
    public class C2CInstallerTests : IDisposable
    {
        /// <summary>
        /// The ampersand and space must come back unchanged in the EntryPoint text, so the XML
        /// writing and reading have to escape them correctly.
        /// </summary>
        private const string LogicDir = "/opt/R&D cc/";

        private readonly string appData;
        private readonly string settingsPath;
        private readonly string settingsFile;
        private readonly C2CInstaller.C2CInstaller installer = new C2CInstaller.C2CInstaller();
        private readonly Hashtable state = new Hashtable();

        public C2CInstallerTests()
        {
            appData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // On Mono, ApplicationData follows XDG_CONFIG_HOME, so this must be set before the
            // installer runs.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            settingsPath = Path.Combine(appData, "CoursewareEditor Application");
            settingsFile = Path.Combine(settingsPath, "C2CAutoUpdater.xml");
            installer.Context = new InstallContext();
            installer.Context.Parameters["LogicDir"] = LogicDir;
        }

        public void Dispose()
        {
            // Tests such as MainPrintsUsage never create the folder, and Directory.Delete throws
            // on a missing one.
            if (Directory.Exists(appData))
            {
                Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void MainPrintsUsage()
        {
            // The finally block restores the real console even if Main throws, so later tests
            // don't write into this StringWriter.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                C2CInstaller.C2CInstaller.Main();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("Usage : installutil.exe Installer.exe " + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void InstallAndCommitWriteTheSettingsFile()
        {
            Assert.False(Directory.Exists(settingsPath));
            installer.Install(state);
            installer.Commit(state);

            byte[] bytes = File.ReadAllBytes(settingsFile);
            // The first five raw bytes must be the declaration, so no byte-order mark comes before
            // it.
            Assert.Equal("<?xml", System.Text.Encoding.ASCII.GetString(bytes, 0, 5));
            XmlDocument settings = new XmlDocument();
            settings.Load(settingsFile);
            Assert.Equal(LogicDir + "CC课件通.exe", settings.SelectSingleNode("//Application/EntryPoint").InnerText);
            Assert.Equal(LogicDir + "C2CAutoUpdate.exe", settings.SelectSingleNode("//UpdateApplication/EntryPoint").InnerText);
            Assert.Equal(DateTime.Now.ToShortDateString(), settings.SelectSingleNode("//LastUpdateTime").InnerText);
        }

        [Fact]
        public void InstallReplacesALongerEarlierFileWhole()
        {
            installer.Install(state);
            string written = File.ReadAllText(settingsFile);
            // This makes the file longer than a fresh write, so the second Install passes only if
            // it truncates the old content.
            File.WriteAllText(settingsFile, written + new string(' ', 100) + "<stale/>");

            installer.Install(state);
            Assert.Equal(written, File.ReadAllText(settingsFile));
        }

        [Fact]
        public void RollbackAfterInstallPassesAndKeepsTheFile()
        {
            installer.Install(state);
            installer.Rollback(state);
            Assert.True(File.Exists(settingsFile));
        }
    }
}
