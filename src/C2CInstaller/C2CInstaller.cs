/*
 * Writes an auto-update settings XML file into the current user's roaming application data folder
 * when the assembly runs as an installer. Install reads the LogicDir install-context parameter and
 * escapes it for XML. It prefixes that value straight onto executable file names, so LogicDir must
 * already end with a path separator. It also stamps the file with today's short date in the
 * current culture's format. The folder is created if missing, any old file is deleted, and then
 * the new content is written. Commit and Rollback only call the base class.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace C2CInstaller
{
    /// <summary>
    /// Installer类执行配置自动更新工具的安装过程。
    /// </summary>
    [RunInstaller(true)]
    public class C2CInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// 属性：产品配置文件目录，这里是当前用户的Application Data目录下
        /// </summary>
        private string SettingsPath
        {
            get
            {
                // Resolves per user at call time, so the file lands in the profile of the account
                // running the installer.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CoursewareEditor Application");
            }
        }

        private string SettingsFullFileName
        {
            get
            {
                // The backslash is joined by hand rather than with Path.Combine, giving a
                // Windows-style path.
                return SettingsPath + @"\C2CAutoUpdater.xml";
            }
        }

        #region InstallerClass
        /// <summary>
        /// 构造函数
        /// </summary>
        public C2CInstaller()
        {
        }

        /// <summary>
        /// 用户安装时执行此处理
        /// </summary>
        /// <param name="savedState"></param>
        public override void Install(IDictionary savedState)
        {
            //调用基类处理
            base.Install(savedState);

            //读取安装路径作为配置文件的初始值，转义后写入XML
            string defaultUpdateDir = System.Security.SecurityElement.Escape(Context.Parameters["LogicDir"]);
 
            //自动更新设定内容
            string strAutoUpdaterSettingsContent =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<C2CAutoUpdater>
  <description>CC课件通 自动更新</description>
  <Updater>
    <Url>http://update.example/Updates/</Url>
    <LastUpdateTime>" + DateTime.Now.ToShortDateString() + @"</LastUpdateTime>
  </Updater>
  <Application applicationId=""CoursewareEditor"">
    <EntryPoint>"+ defaultUpdateDir + @"CC课件通.exe</EntryPoint>
    <Version>1.3.0.0</Version>
  </Application>
  <UpdateApplication applicationId=""C2CAutoUpdate"">
    <EntryPoint>"+ defaultUpdateDir + @"C2CAutoUpdate.exe</EntryPoint>
    <Version>1.3.0.0</Version>
  </UpdateApplication>
  <Files>
    <File Ver=""1.3.0.0"" Name=""CC课件通.exe"" />
  </Files>
</C2CAutoUpdater>";

            //确保文件夹存在
            if(!Directory.Exists(SettingsPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(SettingsPath);
            }

            //写文件
            while (File.Exists(SettingsFullFileName))
            {
                // Repeats until the file is gone, so an existing file is always removed first.
                File.Delete(SettingsFullFileName);
            }
            // After the delete, OpenOrCreate always starts from an empty file, so no bytes from an
            // older, longer file remain.
            using (FileStream stream = new FileStream(SettingsFullFileName,FileMode.OpenOrCreate,FileAccess.Write))
            {
                // The bytes are UTF-8, matching the encoding named in the XML declaration.
                byte[] settingBytes = new UTF8Encoding(true).GetBytes(strAutoUpdaterSettingsContent);
                stream.Write(settingBytes, 0, settingBytes.Length);
                stream.Close();
            }
        }

        /// <summary>
        /// 提交安装
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        /// <summary>
        /// 回滚安装
        /// </summary>
        /// <param name="savedState"></param>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }
        #endregion

        #region 主函数
        /// <summary>
        /// Main 显示用法
        /// </summary>
        public static void Main()
        {
            // The installer logic runs through installutil, not through this entry point.
            Console.WriteLine("Usage : installutil.exe Installer.exe ");
        }
        #endregion
    }
}
