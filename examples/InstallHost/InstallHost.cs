// Example host: stands in for InstallUtil.exe or a setup project's custom action, which create the
// installer, set its Context from the command line, and call Install, then Commit, or Rollback when
// Install fails. Mono's installutil.exe can't be used: it never sets the installer's Context and
// passes no command line to it.
using System;
using System.Collections;
using System.Configuration.Install;

namespace InstallHost
{
    /// <summary>
    /// Runs the installer as its host does: InstallHost.exe /LogicDir=/opt/cc/
    /// </summary>
    public class InstallHost
    {
        /// <summary>
        /// Fills the Context from each /Name=value argument, then installs and commits, or rolls back.
        /// </summary>
        public static void Main(string[] args)
        {
            C2CInstaller.C2CInstaller installer = new C2CInstaller.C2CInstaller();
            installer.Context = new InstallContext();
            foreach (string arg in args)
            {
                string[] pair = arg.TrimStart('/', '-').Split(new char[] { '=' }, 2);
                installer.Context.Parameters[pair[0]] = pair.Length > 1 ? pair[1] : "";
            }

            Hashtable state = new Hashtable();
            try
            {
                installer.Install(state);
            }
            catch
            {
                installer.Rollback(state);
                throw;
            }
            installer.Commit(state);
        }
    }
}
