using System;
using System.Management;
using Microsoft.Win32;

namespace WebMailer.Utilities
{
  /// <summary>
  /// Provides utility function to READ AND WRITE THE REGISTRY.
  /// This class can access the registry of the current user and
  /// the registry of the classes. When logon user and current user are different, utility
  /// of Registry class is unavailable. To access the registry REGARDLESS OF THEIR COMBINATIONS
  /// (including the case of different users), uses this class.
  /// </summary>
  internal static class RegistryUtility2
  {
    #region フィールド

    /// <summary>
    /// Hive that ClassesRoot requests are sent to; equals HKCU on NT-family systems, so class
    /// registrations go to the per-user branch.
    /// </summary>
    private static readonly RegistryHive HKCR; // HKEY_CLASSES_ROOT
    /// <summary>
    /// Hive that CurrentUser requests are sent to: CurrentUser itself, or Users when the logon user
    /// differs from the process user.
    /// </summary>
    private static readonly RegistryHive HKCU; // HKEY_CURRENT_USER
    /// <summary>
    /// Prefix put before ClassesRoot key names so they land under the per-user Software\Classes
    /// branch.
    /// </summary>
    private static readonly string ClassesKey; // KeyName of HKCR
    /// <summary>
    /// Prefix "&lt;SID&gt;\" put before CurrentUser key names when HKCU is redirected to Users;
    /// empty otherwise.
    /// </summary>
    private static readonly string SIDKey;     // KeyName of HKCU

    #endregion

    #region コンストラクタ

    /// <summary>
    /// Initializes the RegistryUtility2 class.
    /// </summary>
    static RegistryUtility2()
    {
      // Runs once, at type initialisation, so every later call uses the same hive and prefixes for
      // the life of the process.
      var logonUserName = GetLogonUserName();

      // When the process runs as the desktop user, CurrentUser already points at that user's hive
      // and no prefix is needed.
      if (logonUserName == Environment.UserName)
      {
        HKCU = RegistryHive.CurrentUser;
        SIDKey = "";
      }
      else
      {
        // Otherwise the desktop user's hive is reached as HKEY_USERS\<SID>, so CurrentUser key "X"
        // becomes Users key "<SID>\X".
        HKCU = RegistryHive.Users;
        SIDKey = new System.Security.Principal.NTAccount(logonUserName).Translate(
          typeof(System.Security.Principal.SecurityIdentifier)).ToString() + @"\";
      }

      // This must follow the HKCU choice, because on NT-family systems the classes branch is
      // derived from HKCU and SIDKey.
      if (OSFlag.Win9x)
      {
        HKCR = RegistryHive.ClassesRoot;
        ClassesKey = "";
      }
      else
      {
        // Example for a different logon user: ClassesRoot key ".txt" becomes Users key
        // "<SID>\Software\Classes\.txt".
        HKCR = HKCU;
        ClassesKey = SIDKey + @"Software\Classes\";
      }
    }

    #endregion

    #region メソッド

    #region プライベートメソッド

    /// <summary>
    /// Return the login user name.
    /// </summary>
    /// <returns>the login user name.</returns>
    private static string GetLogonUserName()
    {
      // The owner of explorer.exe is taken as the desktop user, which can differ from the process
      // user, for example under "Run as".
      if (OSFlag.WinNT)
      {
        // Only this session's explorer.exe is asked, so another logged-on user's desktop is not
        // taken for this one.
        using (var searcher = new ManagementObjectSearcher(
          "SELECT * FROM Win32_Process WHERE Name = 'explorer.exe' AND SessionId = " +
          System.Diagnostics.Process.GetCurrentProcess().SessionId))
        using (ManagementObjectCollection processes = searcher.Get())
        {
          // If several explorer.exe processes exist, the first one whose owner can be read wins,
          // in the order WMI returns them.
          foreach (ManagementObject process in processes)
          {
            using (process)
            {
              // GetOwner fills this array with its out values; slot 0 receives the user name.
              object[] param = { "" };
              int ret = Convert.ToInt32(process.InvokeMethod("GetOwner", param));
              // A return value of 0 means the owner was read; any other value skips that process.
              if (ret == 0)
              {
                return (string)param[0];
              }
            }
          }
        }
      }

      // Fallback when the system is not NT-family or no owner could be read; the static
      // constructor then uses CurrentUser unchanged.
      return Environment.UserName;
    }

    /// <summary>
    /// Convert HKCR to HKCU.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <returns>the converted registry hive.</returns>
    private static RegistryHive Root(RegistryHive root)
    {
      // Only ClassesRoot and CurrentUser are redirected; every other hive passes through
      // unchanged. KeyName must be used with the same hive so that the prefix matches.
      switch (root)
      {
        case RegistryHive.ClassesRoot:
          return HKCR;
        case RegistryHive.CurrentUser:
          return HKCU;
        default:
          return root;
      }
    }

    /// <summary>
    /// Return the key name corrensponds to a registry hive.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for HKCU/HKCR.</param>
    /// <returns>the key name</returns>
    private static string KeyName(RegistryHive root, string keyName)
    {
      switch (root)
      {
        case RegistryHive.ClassesRoot:
          return ClassesKey + keyName;
        case RegistryHive.CurrentUser:
          return SIDKey + keyName;
        default:
          return keyName;
      }
    }

    #endregion

    #region パブリックメソッド

    /// <summary>
    /// Return the value of the registry key.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="valueName">a value name.</param>
    /// <returns>the value of the registry key. Null if the key is not present.</returns>
    internal static object GetValue(RegistryHive root, string keyName, string valueName)
    {
      // Each wrapper maps the hive with Root and prefixes the key with KeyName, both from the
      // caller's original hive.
      return RegistryUtility.GetValue(Root(root), KeyName(root, keyName), valueName);
    }

    /// <summary>
    /// Return the value of the registry key "".
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <returns>the value of the registry key "". Null if the key is not present.</returns>
    internal static object GetDefaultValue(RegistryHive root, string keyName)
    {
      return RegistryUtility.GetDefaultValue(Root(root), KeyName(root, keyName));
    }

    /// <summary>
    /// Return whether the registry value equals a value.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="valueName">a value name.</param>
    /// <param name="other">an another value.</param>
    /// <returns>true if matched; otherwise false.</returns>
    internal static bool EqualsValue(RegistryHive root, string keyName, string valueName, object other)
    {
      return RegistryUtility.EqualsValue(Root(root), KeyName(root, keyName), valueName, other);
    }

    /// <summary>
    /// Return whether the registry value "" equals a value.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="value">an another value.</param>
    /// <returns>true if matched; otherwise false.</returns>
    internal static bool EqualsDefaultValue(RegistryHive root, string keyName, object value)
    {
      return RegistryUtility.EqualsDefaultValue(Root(root), KeyName(root, keyName), value);
    }

    /// <summary>
    /// Return whether the registry value exists.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="valueName">a value name.</param>
    /// <returns>true if exists; otherwise false.</returns>
    internal static bool ExistsValue(RegistryHive root, string keyName, string valueName)
    {
      return RegistryUtility.ExistsValue(Root(root), KeyName(root, keyName), valueName);
    }

    /// <summary>
    /// Return whether the registry value "" exists.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <returns>true if exists; otherwise false.</returns>
    internal static bool ExistsDefaultValue(RegistryHive root, string keyName)
    {
      return RegistryUtility.ExistsDefaultValue(Root(root), KeyName(root, keyName));
    }

    /// <summary>
    /// Return whether the registry key exists.
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name.</param>
    /// <returns>true if exists; otherwise false.</returns>
    internal static bool ExistsKey(RegistryHive root, string keyName)
    {
      return RegistryUtility.ExistsKey(Root(root), KeyName(root, keyName));
    }

    /// <summary>
    /// 指定したレジストリの値を設定します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="valueName">a value name.</param>
    /// <param name="value">the value of the registry key to set.</param>
    internal static void SetValue(RegistryHive root, string keyName, string valueName, object value)
    {
      RegistryUtility.SetValue(Root(root), KeyName(root, keyName), valueName, value);
    }

    /// <summary>
    /// 指定したレジストリの値を指定したレジストリのデータ型で設定します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="valueName">a value name.</param>
    /// <param name="value">the value of the registry key to set.</param>
    /// <param name="valueKind">the registry data type of the registry key to set.</param>
    internal static void SetValue(RegistryHive root, string keyName, string valueName, object value, RegistryValueKind valueKind)
    {
      RegistryUtility.SetValue(Root(root), KeyName(root, keyName), valueName, value, valueKind);
    }

    /// <summary>
    /// 指定したレジストリの値 (規定値) を設定します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="value">the value of the registry key to set.</param>
    internal static void SetDefaultValue(RegistryHive root, string keyName, object value)
    {
      RegistryUtility.SetDefaultValue(Root(root), KeyName(root, keyName), value);
    }

    /// <summary>
    /// 指定したレジストリの値を削除します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    /// <param name="valueName">a value name.</param>
    internal static void DeleteValue(RegistryHive root, string keyName, string valueName)
    {
      RegistryUtility.DeleteValue(Root(root), KeyName(root, keyName), valueName);
    }

    /// <summary>
    /// 指定したレジストリの値 (規定値) を削除します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name for a value.</param>
    internal static void DeleteDefaultValue(RegistryHive root, string keyName)
    {
      RegistryUtility.DeleteDefaultValue(Root(root), KeyName(root, keyName));
    }

    /// <summary>
    /// 指定したキーとそのサブキーを削除します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="deleteKeyName">a key name to delete.</param>
    internal static void DeleteKey(RegistryHive root, string deleteKeyName)
    {
      RegistryUtility.DeleteKey(Root(root), KeyName(root, deleteKeyName));
    }

    /// <summary>
    /// 指定したキーのサブキーを削除します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a parent key name.</param>
    /// <param name="subKeyName">a subkey name to delete.</param>
    internal static void DeleteSubKey(RegistryHive root, string keyName, string subKeyName)
    {
      RegistryUtility.DeleteSubKey(Root(root), KeyName(root, keyName), subKeyName);
    }

    /// <summary>
    /// <para>指定したキーに含まれる値の名前を返します。</para>
    /// <para>レジストリから取得した値の順番ではなく、名前を互いに比較する (StringComparer.InvariantCulture) によって取得した順でソートされているので注意が必要です。</para>
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name.</param>
    /// <returns>the value names.</returns>
    internal static string[] GetValueNames(RegistryHive root, string keyName)
    {
      return RegistryUtility.GetValueNames(Root(root), KeyName(root, keyName));
    }

    /// <summary>
    /// 指定したキーのサブキーの名前を返します。
    /// </summary>
    /// <param name="root">a registry hive.</param>
    /// <param name="keyName">a key name.</param>
    /// <returns>the subkey names.</returns>
    internal static string[] GetKeyNames(RegistryHive root, string keyName)
    {
      return RegistryUtility.GetKeyNames(Root(root), KeyName(root, keyName));
    }

    /// <summary>
    /// 任意のキーを任意のキーにコピーします。
    /// </summary>
    /// <param name="rootFrom">a registry hive at copy source.</param>
    /// <param name="keyFrom">a key at copy source.</param>
    /// <param name="rootTo">a registry hive at copy destination.</param>
    /// <param name="keyTo">a key at copy destination.</param>
    internal static void CopyKeyTo(RegistryHive rootFrom, string keyFrom, RegistryHive rootTo, string keyTo)
    {
      // Source and destination are mapped on their own, so a copy from ClassesRoot to CurrentUser
      // gets a different prefix on each side.
      RegistryUtility.CopyKeyTo(Root(rootFrom), KeyName(rootFrom, keyFrom), Root(rootTo), KeyName(rootTo, keyTo));
    }

    #endregion

    #endregion
  }
}
