/*
 * User-scoped settings for the PBX connection: phone, password, address and port. Each is read and
 * written through the ApplicationSettingsBase indexer under its property name. Default is one
 * shared instance wrapped by Synchronized, and changed values persist only after Save is called on
 * it.
 */
using System.Configuration;

namespace Manager.Properties
{
    /// <summary>
    /// Пользовательские настройки программы (подключение к АТС)
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PbxPhone
        {
            get { return (string)this[nameof(PbxPhone)]; }
            set { this[nameof(PbxPhone)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PbxPassword
        {
            get { return (string)this[nameof(PbxPassword)]; }
            set { this[nameof(PbxPassword)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("pbx.example")]
        public string PbxAddress
        {
            get { return (string)this[nameof(PbxAddress)]; }
            set { this[nameof(PbxAddress)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("5060")]
        public int PbxPort
        {
            // The stored value is cast straight to int; the default of 5060 applies until a user
            // value is saved.
            get { return (int)this[nameof(PbxPort)]; }
            set { this[nameof(PbxPort)] = value; }
        }
    }
}
