namespace PrivaVan.Properties
{
    /// <summary>
    /// The add-in's user settings, stored per Windows user.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Token
        {
            get { return ((string)(this["Token"])); }
            set { this["Token"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Track
        {
            get { return ((bool)(this["Track"])); }
            set { this["Track"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Alert
        {
            get { return ((bool)(this["Alert"])); }
            set { this["Alert"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SalesforceLogging
        {
            get { return ((bool)(this["SalesforceLogging"])); }
            set { this["SalesforceLogging"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool HasSalesforce
        {
            get { return ((bool)(this["HasSalesforce"])); }
            set { this["HasSalesforce"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CanManage
        {
            get { return ((bool)(this["CanManage"])); }
            set { this["CanManage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsAdmin
        {
            get { return ((bool)(this["IsAdmin"])); }
            set { this["IsAdmin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CanContribute
        {
            get { return ((bool)(this["CanContribute"])); }
            set { this["CanContribute"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Notifications
        {
            get { return ((bool)(this["Notifications"])); }
            set { this["Notifications"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string accesstoken
        {
            get { return ((string)(this["accesstoken"])); }
            set { this["accesstoken"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string uid
        {
            get { return ((string)(this["uid"])); }
            set { this["uid"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string client
        {
            get { return ((string)(this["client"])); }
            set { this["client"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string tokentype
        {
            get { return ((string)(this["tokentype"])); }
            set { this["tokentype"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string expiry
        {
            get { return ((string)(this["expiry"])); }
            set { this["expiry"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string StreamToken
        {
            get { return ((string)(this["StreamToken"])); }
            set { this["StreamToken"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SignalUrl
        {
            get { return ((string)(this["SignalUrl"])); }
            set { this["SignalUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LiveUrl
        {
            get { return ((string)(this["LiveUrl"])); }
            set { this["LiveUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ScheduleTemplateSubject
        {
            get { return ((string)(this["ScheduleTemplateSubject"])); }
            set { this["ScheduleTemplateSubject"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ScheduleTemplateBody
        {
            get { return ((string)(this["ScheduleTemplateBody"])); }
            set { this["ScheduleTemplateBody"] = value; }
        }

        /// <summary>
        /// The password of the account that sends the add-in's issue reports, set in the add-in's
        /// configuration file; it is kept out of the code.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SmtpPassword
        {
            get { return ((string)(this["SmtpPassword"])); }
        }
    }
}
