/*
 * Enumerations for the tax device kind, the helper app's status and the main window's visibility,
 * with each member tagged with Description text, plus extension methods that read that text.
 */
using System;
using System.ComponentModel;

namespace com.peldavik.fp.Contract.Event
{
    public enum DeviceType
    {
        [Description("BW-百望税控盘")]
        BW,

        [Description("HX-航信税控盘")]
        HX,

        [Description("Unknown-未知税控盘")]
        Unknown
    }

    public enum ClientStatus
    {
        [Description("Online-发票助手已启动")]
        Online,

        [Description("Offline-发票助手已关闭")]
        Offline,

        [Description("Working-发票助手服务已启动")]
        Working,

        [Description("Stoped-发票助手服务已停止")]
        Stopped
    }

    public enum ClientVisibility
    {
        [Description("Visible-发票助手显示主界面")]
        Visible,
        [Description("Hidden-发票助手已隐藏主界面")]
        Hidden
    }

    public static class EnumExtension
    {
        public static String ToDescriptionString(this DeviceType val)
        {
            return ToDesc(val);
        }

        public static String ToDescriptionString(this ClientStatus val)
        {
            return ToDesc(val);
        }

        private static String ToDesc(object val)
        {
            // Finds the enum field named by val.ToString() and returns its first Description, or
            // an empty string if it has none; for example, DeviceType.HX gives "HX-航信税控盘". An
            // undefined value such as (DeviceType)7 has no matching field, so GetField returns
            // null and this throws NullReferenceException.
            var desc = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return desc.Length > 0 ? desc[0].Description : String.Empty;
        }

    }
}
