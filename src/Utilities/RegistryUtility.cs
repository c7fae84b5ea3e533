/*
 * Wraps Microsoft.Win32 registry access in static helpers addressed by a hive plus a key path,
 * where a null value name means the key's default value. GetRootKey maps the hive to a shared root
 * key, and the helpers open subkeys in using blocks so only the opened subkey is closed. Readers
 * show a permission message and fall back to null, false or an empty array, while writers and
 * deleters show a message and rethrow. GetValue keeps REG_EXPAND_SZ text unexpanded inside
 * ExpandString and SetValue writes ExpandString back as REG_EXPAND_SZ, which lets CopyKeyTo
 * rebuild a tree recursively through GetKeyNames, GetValueNames, GetValue and SetValue.
 */
using System;
using System.IO;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using WebMailer.Properties;

namespace WebMailer.Utilities {
    /// <summary>
    /// レジストリ操作に関する便利メソッドを提供します。このクラスは継承できません。
    /// </summary>
    internal static class RegistryUtility {

        // ルートキーオブジェクトを返します。
        private static RegistryKey GetRootKey(RegistryHive root) {

            // Maps the hive enum to the matching static root key; callers in this class never
            // dispose these shared objects. Any hive not listed yields null.
            switch (root) {
                case RegistryHive.ClassesRoot:
                    return Registry.ClassesRoot;
                case RegistryHive.CurrentConfig:
                    return Registry.CurrentConfig;
                case RegistryHive.CurrentUser:
                    return Registry.CurrentUser;
                case RegistryHive.DynData:
                    return Registry.DynData;
                case RegistryHive.LocalMachine:
                    return Registry.LocalMachine;
                case RegistryHive.PerformanceData:
                    return Registry.PerformanceData;
                case RegistryHive.Users:
                    return Registry.Users;
                default:
                    return null;
            }
        }

        //============================================================
        //
        // GetValue
        //
        //============================================================

        /// <summary>
        /// 指定されたレジストリ値の値を取得します。存在しない場合は null を返します。
        /// </summary>
        /// <remarks>展開前の値返します。</remarks>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="valueName">値名または Nothing</param>
        internal static object GetValue(RegistryHive root, string keyName, string valueName) {

            try {
                // OpenSubKey opens read-only and returns null for a missing key, which falls
                // through to the final null.
                using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName)) {
                    if (key != null) {

                        // The null default makes a missing value come back as null, and
                        // DoNotExpandEnvironmentNames keeps placeholders such as %SystemRoot% as
                        // stored text instead of substituting them.
                        object value = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);

                        // 展開前の環境変数を含む文字列の場合は ExpandString オブジェクトに変換
                        // The default value's kind is asked under its empty name, the only one Mono knows.
                        if ((value is string) && RegistryValueKind.ExpandString.Equals(key.GetValueKind(valueName ?? string.Empty))) {
                            // Wrapping the text marks it as REG_EXPAND_SZ, so SetValue, for
                            // instance inside CopyKeyTo, writes it back with the same kind rather
                            // than as REG_SZ.
                            value = new ExpandString((string)value);
                        }

                        return value;
                    }
                }
            }
            catch (SecurityException) {
                // Read-permission failures are reported to the user and then swallowed, so callers
                // see the same null as for a missing key or value; other exceptions such as
                // IOException are not handled here.
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }
            catch (UnauthorizedAccessException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }

            return null;
        }

        /// <summary>
        /// 指定されたレジストリ値の値を取得します。存在しない場合は null を返します。
        /// </summary>
        /// <remarks>展開前の値返します。</remarks>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        internal static object GetDefaultValue(RegistryHive root, string keyName) {

            return GetValue(root, keyName, null);
        }

        /// <summary>
        /// 指定されたレジストリ値の値が指定されたオブジェクトと等しいか判定します。
        /// 指定されたレジストリ値が存在しない場合は必ず false を返します。
        /// 配列同士の比較をサポートします。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="valueName">値名または Nothing</param>
        internal static bool EqualsValue(RegistryHive root, string keyName, string valueName, object other) {

            object value = GetValue(root, keyName, valueName);

            if (value == null) {
                return false;
            }
            else if (value is Array) {
                // Registry arrays (string[] for REG_MULTI_SZ, byte[] for REG_BINARY) go to
                // ArrayUtility instead of Equals, which compares references; a non-array other
                // becomes null through the as cast.
                return ArrayUtility.Equals((Array)value, other as Array);
            }
			else {
				// Boxed Equals also compares types: a REG_DWORD read back as int 1 does not equal
				// a long 1L, so callers must pass the same CLR type the registry returns.
				return value.Equals(other);
			}
        }

        /// <summary>
        /// 指定されたレジストリ値の値が指定されたオブジェクトと等しいか判定します。
        /// 指定されたレジストリ値が存在しない場合は必ず false を返します。
        /// 配列同士の比較をサポートします。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        internal static bool EqualsDefaultValue(RegistryHive root, string keyName, object value) {

            return EqualsValue(root, keyName, null, value);
        }

        //============================================================
        //
        // ExistsValue
        //
        //============================================================

        /// <summary>
        /// 指定されたレジストリ値が存在するか判定します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="valueName">値名または Nothing</param>
        internal static bool ExistsValue(RegistryHive root, string keyName, string valueName) {

            // Because GetValue also returns null when access is denied, an unreadable value
            // reports false here after the error message.
            return (GetValue(root, keyName, valueName) != null);
        }

        /// <summary>
        /// 指定されたレジストリ値が存在するか判定します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        internal static bool ExistsDefaultValue(RegistryHive root, string keyName) {

            return ExistsValue(root, keyName, null);
        }

        /// <summary>
        /// 指定されたレジストリキーが存在するか判定します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">レジストリキー</param>
        internal static bool ExistsKey(RegistryHive root, string keyName) {

            // Only SecurityException is caught here; an UnauthorizedAccessException propagates to
            // the caller.
            try {
                using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName)) {
                    return (key != null);
                }
            }
            catch (SecurityException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }

            return false;
        }

        //============================================================
        //
        // SetValue
        //
        //============================================================

        /// <summary>
        /// 指定されたレジストリキーが存在しない場合は作成の上、指定されたレジストリ値に値を格納します。
        /// </summary>
        /// <remarks>ExpandString は REG_EXPAND_SZ になります。</remarks>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="valueName">値名または Nothing</param>
        /// <param name="value">格納する値</param>
        internal static void SetValue(RegistryHive root, string keyName, string valueName, object value) {

            // Unknown lets RegistryKey.SetValue infer the kind from the runtime type, e.g. string
            // becomes REG_SZ and string[] becomes REG_MULTI_SZ; a long would become REG_SZ, so it
            // is given REG_QWORD.
            RegistryValueKind valueKind = (value is ExpandString) ? RegistryValueKind.ExpandString : (value is long) ? RegistryValueKind.QWord : RegistryValueKind.Unknown;
            // Example: passing 5L resolves to QWord and takes the explicit-kind branch, while an
            // int 5 stays Unknown and is stored as REG_DWORD by inference.
            SetValue(root, keyName, valueName, value, valueKind);
        }

        /// <summary>
        /// 指定されたレジストリキーが存在しない場合は作成の上、指定されたレジストリ値に値を格納します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="valueName">値名または Nothing</param>
        /// <param name="value">格納する値</param>
        /// <param name="valueKind">データの型</param>
        internal static void SetValue(RegistryHive root, string keyName, string valueName, object value, RegistryValueKind valueKind) {

            // A null value means removal, so SetValue with null deletes instead of writing;
            // CopyKeyTo relies on this when a source value reads back as null.
            if (value == null) {
                DeleteValue(root, keyName, valueName);
                return;
            }

            try {
                // CreateSubKey opens the key writable and creates it along with any missing
                // parents, so writing a value is what makes destination keys exist.
                using (RegistryKey key = GetRootKey(root).CreateSubKey(keyName)) {
                    // Mono refuses RegistryValueKind.Unknown and a REG_EXPAND_SZ that is not a
                    // System.String; the two-argument overload infers the kind as Unknown does.
                    if (valueKind == RegistryValueKind.Unknown) {
                        key.SetValue(valueName, value);
                    }
                    else {
                        // An ExpandString is handed over as its ToString() text together with the
                        // ExpandString kind; any other value with an explicit kind passes
                        // unchanged.
                        key.SetValue(valueName, (value is ExpandString) ? value.ToString() : value, valueKind);
                    }
                }
            }
            catch (SecurityException) {
                // Unlike reads, write failures are reported and then rethrown, so a denied write
                // still aborts the caller.
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyWritePermissionError, keyName));
                throw;
            }
            catch (UnauthorizedAccessException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyWritePermissionError, keyName));
                throw;
            }
        }

        /// <summary>
        /// 指定されたレジストリキーが存在しない場合は作成の上、指定されたレジストリ値に値を格納します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="value">格納する値</param>
        internal static void SetDefaultValue(RegistryHive root, string keyName, object value) {

            SetValue(root, keyName, null, value);
        }

        //============================================================
        //
        // DeleteValue
        //
        //============================================================

        /// <summary>
        /// 指定されたレジストリ値を削除します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        /// <param name="valueName">値名または Nothing</param>
        internal static void DeleteValue(RegistryHive root, string keyName, string valueName) {

            if (valueName == null) {
                // The empty name addresses the default value, matching what null means in the
                // other helpers.
                valueName = string.Empty;
            }

            try {

                // 存在チェック
                using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName)) {
                    // The read-only probe returns early for a missing key or value, so write
                    // access is requested only when there is something to delete.
                    if ((key == null) || (key.GetValue(valueName) == null)) {
                        return;
                    }
                }

                // 削除
                using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName, true)) {
                    if (key != null) {
                        // Passing false stops a value removed between the probe and this call from
                        // raising an exception.
                        key.DeleteValue(valueName, false);
                    }
                }
            }
            catch (SecurityException) {
                // The message is formatted with the value name, which is empty for the default
                // value; the exception is then rethrown like other write failures.
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryValueDeletePermissionError, valueName));
                throw;
            }
            catch (UnauthorizedAccessException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryValueDeletePermissionError, valueName));
                throw;
            }
        }

        /// <summary>
        /// 指定されたレジストリ値を削除します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">値の格納オブジェクトを表すレジストリキー</param>
        internal static void DeleteDefaultValue(RegistryHive root, string keyName) {

            DeleteValue(root, keyName, string.Empty);
        }

        //============================================================
        //
        // DeleteKey/DeleteSubKey
        //
        //============================================================

        /// <summary>
        /// 指定されたレジストリキーを削除します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="deleteKeyName">削除するレジストリキー（ルートからの絶対パス）</param>
        internal static void DeleteKey(RegistryHive root, string deleteKeyName) {

            // Splits at the last backslash: SOFTWARE\Clients\Mail\Foo gives parent
            // SOFTWARE\Clients\Mail and subkey Foo, while a name with no backslash, such as Foo,
            // is deleted straight from the root.
            int pos = deleteKeyName.LastIndexOf('\\');

            // 親キー名なしの場合はルートの直下に存在しているキー
            if (pos == -1) {
                DeleteSubKey(root, null, deleteKeyName);
            }
            else {
                DeleteSubKey(root, deleteKeyName.Substring(0, pos), deleteKeyName.Substring(pos + 1));
            }
        }

        /// <summary>
        /// 指定されたレジストリキーを削除します。
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="keyName">親キー名またはnull</param>
        /// <param name="subKeyName">削除するレジストリキー</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static void DeleteSubKey(RegistryHive root, string keyName, string subKeyName) {

            try {
                // Top-level deletion runs only when keyName is empty and the key exists;
                // DeleteSubKeyTree removes the key together with all its subkeys and values.
                if (string.IsNullOrEmpty(keyName) && ExistsKey(root, subKeyName)) {
                    // ルートの直下に存在しているキーならトップレベル削除
                    GetRootKey(root).DeleteSubKeyTree(subKeyName);
                }
                else {
                    // The parent is opened writable and a missing parent leaves key null, so
                    // nothing happens. When keyName is null and the key is absent,
                    // OpenSubKey(null, true) throws ArgumentNullException, which is an
                    // ArgumentException and is absorbed below like a missing subkey.
                    using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName, true)) {
                        if (key != null) {
                            key.DeleteSubKeyTree(subKeyName);
                        }
                    }
                }
            }
            catch (ArgumentException) {
                // 存在しないキーを削除しようとすると発生する
            }
            catch (SecurityException) {
                // Delete failures name the subkey being removed and are rethrown after the
                // message.
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyDeletePermissionError, subKeyName));
                throw;
            }
            catch (UnauthorizedAccessException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyDeletePermissionError, subKeyName));
                throw;
            }
        }

        /// <summary>
        /// 指定されたレジストリキーに含まれる値の一覧を取得します。
        /// </summary>
        internal static string[] GetValueNames(RegistryHive root, string keyName) {

            try {
                using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName)) {

                    if (key != null) {
                        // The names include an empty string when the key's default value is set,
                        // so copying through this list also carries the default value.
                        return key.GetValueNames();
                    }
                }
            }
            catch (SecurityException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }
            catch (UnauthorizedAccessException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }
            catch (IOException) {
                // An IOException here means the key was marked for deletion, and it gets its own
                // message.
                MessageUtility.ShowError(string.Format(Resources.MSG_AccessDeletedRegistryKey, keyName));
            }

            // Every failure or missing key ends in an empty array, so a foreach over the result,
            // as in CopyKeyTo, runs zero times.
            return new string[0];
        }

        /// <summary>
        /// 指定されたレジストリキーに含まれるサブキーの一覧を取得します。
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        internal static string[] GetKeyNames(RegistryHive root, string keyName) {

            try {
                if (keyName == null) {
                    // A null keyName lists the hive's top-level keys straight from the shared root
                    // object, which is not wrapped in using and stays open.
                    return GetRootKey(root).GetSubKeyNames();
                }
                else {
                    using (RegistryKey key = GetRootKey(root).OpenSubKey(keyName)) {

                        if (key != null) {
                            return key.GetSubKeyNames();
                        }
                    }
                }
            }
            catch (SecurityException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }
            catch (UnauthorizedAccessException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_RegistryKeyReadPermissionError, keyName));
            }
            catch (IOException) {
                MessageUtility.ShowError(string.Format(Resources.MSG_AccessDeletedRegistryKey, keyName));
            }

            return new string[0];
        }

        /// <summary>
        /// 指定されたレジストリキー配下のサブキー・値を、指定先にコピーします。
        /// </summary>
        internal static void CopyKeyTo(RegistryHive rootFrom, string keyFrom, RegistryHive rootTo, string keyTo) {

            //------------------------------------------------------------
            // サブキー

            foreach (string subKeyName in GetKeyNames(rootFrom, keyFrom)) {

                // Recursion is depth-first and copies subkeys before the current key's values,
                // joining each child name onto both paths. Keys are created only when SetValue
                // writes a value, so a key with neither values nor subkeys never appears at the
                // destination.
                CopyKeyTo(
                    rootFrom, Utility.JoinKey(keyFrom, subKeyName),
                    rootTo, Utility.JoinKey(keyTo, subKeyName)
                );
            }

            //------------------------------------------------------------
            // 値

            foreach (string valueName in GetValueNames(rootFrom, keyFrom)) {

                // Kinds survive by runtime type: REG_EXPAND_SZ returns as ExpandString and is
                // rewritten with that kind, a long is forced back to QWord, and an int, string,
                // string[] or byte[] is inferred as REG_DWORD, REG_SZ, REG_MULTI_SZ or REG_BINARY.
                // A source value that reads as null deletes the destination value.
                SetValue(rootTo, keyTo, valueName, GetValue(rootFrom, keyFrom, valueName));
            }
        }
    }
}
