/*
 * Reads appSettings from the running program's configuration file through one eagerly created
 * instance, and gives an empty string when the AppId key is missing.
 */
using System.Configuration;

namespace AlriLio.Utils.Common
{
    /// <summary>
    /// 系统设置，读取运行程序的配置文件(appSettings)。
    /// </summary>
    public class SystemSettings
    {
        private static readonly SystemSettings instance = new SystemSettings();

        /// <summary>
        /// The private constructor keeps the static field the only instance.
        /// </summary>
        private SystemSettings() { }

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static SystemSettings GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 应用程序ID(appSettings 键 AppId，缺省为空)
        /// </summary>
        public string AppId
        {
            get { return ConfigurationManager.AppSettings["AppId"] ?? ""; }
        }
    }
}
