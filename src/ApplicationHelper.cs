/*
 * Holds process-wide static state for SuperMap code: a workspace and a callback that yields the
 * current form, both stored by Inistial, plus an application id read from the system settings
 * during that call. The getters return whatever was last stored, so before Inistial runs they give
 * null, or the empty id.
 */
using System;
using System.Windows.Forms;
using SuperMap.Data;
using AlriLio.Utils.Common;

namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// 用于窗体激发检查窗体是否存活句柄
    /// </summary>
    public delegate Form ActiveFormHandler();

    /// <summary>
    /// 提供一个SuperMap中使用的全局状态
    /// 该状态保存了 Workspace对象 和 激活窗体的回调
    /// </summary>
    public class ApplicationHelper
    {
        #region VariableFields

        private static ActiveFormHandler activeformhandler = null;
        private static Workspace workspace = null;
        private static string appId = "";

        #endregion

        #region RuntimeMethods

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Inistial(Workspace wkspace, ActiveFormHandler activeform)
        {
            workspace = wkspace;
            activeformhandler = activeform; 
            try 
            { 
                // If reading the id throws, the error is logged and appId keeps its earlier value;
                // workspace and callback are already assigned before this point.
                appId = SystemSettings.GetInstance().AppId; 
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message);
                LoggingService.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取激活的窗体
        /// </summary>
        public static Form GetActiveForm()
        {
            if (activeformhandler != null)
            {
                // The callback runs on every call, so the form returned is whatever the caller's
                // delegate computes at that moment.
                return activeformhandler();
            }

            return null;
        }

        /// <summary>
        /// 获取 Workspace 对象
        /// </summary>
        public static Workspace GetWorkspace()
        {
            return workspace;
        }

        /// <summary>
        /// 系统应用程序ID
        /// </summary>
        public static string AppSystemId { get { return appId; } }

        #endregion
    }
}
