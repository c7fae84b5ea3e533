using System.Diagnostics;
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WebMailer.Utilities
{
  /// <summary>
  /// メッセージを表示するユーティリティです。
  /// </summary>
  internal static class MessageUtility
  {
    #region フィールド

    /// <summary>
    /// 呼び出し元のプロセスウィンドウのハンドルが IntPtr.Zero であることを示すブール値。
    /// System.Diagnostics.Process.MainWindowHandle プロパティの値が IntPtr.Zero であると，
    /// MessageBox Show メソッドの第 1 引数に System.Diagnostics.Process.MainWindowHandle を指定すると
    /// 予期せず MessageBox が親プロセスウィンドウある場合には親プロセスウィンドウの前で，そうでない場合には
    /// 画面の左上に表示されます。このようなケースでは，
    /// activeWindow を MessageBox Show メソッドの第 1 引数に指定するようにし，
    /// activeWindow は前面に開いたウィンドウのハンドルが返されるようにしています。
    /// これにより，どのプロセスから呼び出されても，MessageBox が予期せず移動しなくなります。
    /// </summary>
    // Only on Windows: elsewhere (Mono) MainWindowHandle is always zero and a box cannot take
    // another process's window as its owner.
    private static readonly bool isZeroHandle =
      OSFlag.Win && Process.GetCurrentProcess().MainWindowHandle == IntPtr.Zero;

    /// <summary>
    /// 前面に開いたウィンドウを表す IWin32Window。
    /// </summary>
    private static readonly IWin32Window activeWindow =
      new ActiveWindow();

    #endregion

    #region クラス

    /// <summary>
    /// 前面に開いているウィンドウのハンドルを返す IWin32Window を実装するクラスです。
    /// </summary>
    private class ActiveWindow : IWin32Window
    {
      /// <summary>
      /// フォアグラウンドのウィンドウのハンドルを返します。
      /// </summary>
      /// <returns>フォアグラウンドのウィンドウのハンドル。</returns>
      [DllImport("user32.dll")]
      private static extern IntPtr GetForegroundWindow();

      /// <summary>
      /// 直近のウィンドウのハンドルを取得します。
      /// </summary>
      public IntPtr Handle
      {
        // Read on every access, so the owner is whatever window is in the foreground when the box
        // opens, not when the class was loaded.
        get { return GetForegroundWindow(); }
      }
    }

    #endregion

    #region メソッド

    #region 公開メソッド

    /// <summary>
    /// エラーを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowError(string message)
    {
      return Show(message, MessageBoxIcon.Error);
    }

    /// <summary>
    /// エラーを指定したボタンで表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="buttons">ボタン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowError(string message, MessageBoxButtons buttons)
    {
      return Show(message, buttons, MessageBoxIcon.Error);
    }

    /// <summary>
    /// エラーを例外から表示します。
    /// </summary>
    /// <param name="e">例外。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowError(Exception e)
    {
      return ShowError(null, e);
    }

    /// <summary>
    /// メッセージと合わせて例外からエラーを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="e">例外。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowError(string message, Exception e)
    {
      return ShowError(message, null, e);
    }

    /// <summary>
    /// ファイル名とメッセージと合わせて例外からエラーを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="file">ファイル名。</param>
    /// <param name="e">例外。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowError(string message, string file, Exception e)
    {
      // A null message is formatted as empty text, so the resource format still gets all of its
      // arguments.
      if (message == null)
      {
        message = string.Empty;
      }
      if (file == null)
      {
        // The exception is formatted through its ToString, so the type, message and stack trace
        // appear in the box.
        message = string.Format(Properties.Resources.MSG_ErrorMessage, message, e);
      }
      else
      {
        message = string.Format(Properties.Resources.MSG_ErrorMessageWithFile, message, file, e);
      }
      // The hint about copying the error text is added only on non-Win9x systems.
      if (!OSFlag.Win9x)
      {
        message += "\n\n" + Properties.Resources.MSG_CopyErrorMessage;
      }

      return ShowError(message);
    }

    /// <summary>
    /// 警告を表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowWarning(string message)
    {
      return Show(message, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// 警告を指定したボタンで表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="buttons">ボタン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowWarning(string message, MessageBoxButtons buttons)
    {
      return Show(message, buttons, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// 情報を表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowInfo(string message)
    {
      return Show(message, MessageBoxIcon.Information);
    }

    /// <summary>
    /// 情報を指定したボタンで表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="buttons">ボタン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowInfo(string message, MessageBoxButtons buttons)
    {
      return Show(message, buttons, MessageBoxIcon.Information);
    }

    /// <summary>
    /// 確認を「はい」「いいえ」で表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowConfirm(string message)
    {
      return ShowConfirm(message, MessageBoxButtons.YesNo);
    }

    /// <summary>
    /// 確認を指定したボタンで表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="buttons">ボタン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowConfirm(string message, MessageBoxButtons buttons)
    {
      return Show(message, buttons, MessageBoxIcon.Question);
    }

    /// <summary>
    /// エラー＋確認を「はい」「いいえ」で表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowErrorConfirm(string message)
    {
      return ShowError(message, MessageBoxButtons.YesNo);
    }

    /// <summary>
    /// 警告＋確認を「はい」「いいえ」で表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowWarningConfirm(string message)
    {
      return ShowWarning(message, MessageBoxButtons.YesNo);
    }

    /// <summary>
    /// 情報＋確認を「はい」「いいえ」で表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult ShowInfoConfirm(string message)
    {
      return ShowInfo(message, MessageBoxButtons.YesNo);
    }

    /// <summary>
    /// 指定したアイコンでメッセージを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="icon">アイコン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult Show(string message, MessageBoxIcon icon)
    {
      // isZeroHandle is fixed when the type is loaded. When this process has no main window, the
      // foreground window is passed as owner so the box opens in front of it rather than in an
      // unexpected place.
      if (isZeroHandle)
      {
        return MessageBox.Show(
          activeWindow, message, Application.ProductName, MessageBoxButtons.OK, icon);
      }
      else
      {
        return MessageBox.Show(
          message, Application.ProductName, MessageBoxButtons.OK, icon);
      }
    }

    /// <summary>
    /// 指定したボタンと指定したアイコンでメッセージを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="buttons">ボタン。</param>
    /// <param name="icon">アイコン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult Show(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      if (isZeroHandle)
      {
        return MessageBox.Show(
          activeWindow, message, Application.ProductName, buttons, icon);
      }
      else
      {
        return MessageBox.Show(
          message, Application.ProductName, buttons, icon);
      }
    }

    /// <summary>
    /// 指定したボタンと指定した既定のボタンと指定したアイコンでメッセージを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="buttons">ボタン。</param>
    /// <param name="icon">アイコン。</param>
    /// <param name="defaultButton">既定のボタン。</param>
    /// <returns>ダイアログ結果。</returns>
    internal static DialogResult Show(string message, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      if (isZeroHandle)
      {
        return MessageBox.Show(
          activeWindow, message, Application.ProductName, buttons, icon, defaultButton);
      }
      else
      {
        return MessageBox.Show(
          message, Application.ProductName, buttons, icon, defaultButton);
      }
    }

    /// <summary>
    /// 入力ボックスを表示します。
    /// </summary>
    /// <param name="message">メッセージ。</param>
    /// <param name="item">項目名。</param>
    /// <param name="initValue">初期値。</param>
    /// <returns>入力された文字列。OK 以外の場合は空文字列。</returns>
    internal static string ShowInput(string message, string item, string initValue)
    {
      // Any result other than OK returns "", so a cancel cannot be told apart from an empty entry.
      using (var inBox = new InputBox(message, item, initValue))
      {
        return (DialogResult.OK == inBox.ShowDialog()) ? inBox.InputText : "";
      }
    }

    #endregion

    #endregion
  }
}
