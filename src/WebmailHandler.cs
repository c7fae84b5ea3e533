/*
 * Turns command-line arguments into a web-mail compose URL and opens a browser with it.
 * OpenMailtoURL calls LoadArguments first, because the static fields it fills (mailer,
 * browserType, inAppMode, mailtoURL) are read by every later step. It then optionally asks for
 * confirmation, builds the URL with GenerateMailURL, and starts either the default handler or the
 * command returned by Clients.GetBrowserCommand. GenerateMailURL rewrites the mailto: text per
 * service: merging to= addresses, percent-encoding subject and body, escaping body ampersands,
 * adjusting parameter names and escapes, and finally URL-encoding the text unless a branch already
 * left it in final form.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WebMailer.Utilities;
using WebMailer.Properties;

namespace WebMailer
{
  /// <summary>
  /// mailto: URL を解析して対象の Web メール URL に変換するクラスです。
  /// </summary>
  internal static class WebmailHandler
  {
    /// <summary>
    /// アプリモード。
    /// </summary>
    private static bool inAppMode = false;
    /// <summary>
    /// Webメールサービス。
    /// </summary>
    private static Webmail mailer;
    /// <summary>
    /// ブラウザ種別。
    /// </summary>
    private static string browserType;
    /// <summary>
    /// 解析する mailto: URL。
    /// </summary>
    private static string mailtoURL;

    /// <summary>
    /// mailto: URL を変換してブラウザを開くメソッドです。
    /// </summary>
    /// <param name="args">コマンド引数。</param>
    /// <returns>開けた場合と確認がキャンセルされた場合は true，それ以外は false。</returns>
    internal static bool OpenMailtoURL(string[] args)
    {
      // False here means no mailer or no mailto text was found among the arguments.
      if (!LoadArguments(args))
      {
        return false;
      }

      var url = mailtoURL;

      // 確認ダイアログを表示して Cancel された場合は何もしないで true を返す。
      if (Settings.Default.ShowConfirm && !ShowConfirmMailtoURL(url))
      {
        // A declined confirmation returns true, like a successful launch, so false means only a
        // parse or launch failure.
        return true;
      }

      // Web メール URL を作成する。
      url = GenerateMailURL(url);

      // プロセスを開始するコマンド。
      string command = Clients.GetBrowserCommand(browserType);

      try
      {
        // For an explicit browser command, quotes in the URL become %22 before it is wrapped in
        // quotes, so it stays one argument.
        if (String.IsNullOrEmpty(command))
        {
          // null あるいは空なら，既定のブラウザを起動する。
          Process.Start(url);
        }
        else
        {
          // 指定した場合には指定したブラウザを起動する。

          Process.Start(command, "\"" + url.Replace("\"", "%22") + "\"");
        }
        return true;
      }
      catch (Win32Exception) {}
      catch (System.IO.FileNotFoundException) {}

      // Reached only after Process.Start threw Win32Exception or FileNotFoundException; other
      // exceptions propagate to the caller.
      return false;
    }

    /// <summary>
    /// コマンド引数を解析するメソッドです。
    /// </summary>
    /// <param name="args">コマンド引数。</param>
    /// <returns>Web メールと mailto: URL が指定された場合は true。</returns>
    private static bool LoadArguments(string[] args)
    {
      // 引数を解析する
      foreach (var arg in args)
      {
        // Arguments are matched by prefix; anything without -m= or -b= is taken as the mailto URL,
        // so with repeated arguments the last one wins.
        if (arg.StartsWith("-m="))
        {
          mailer = Webmail.GetWebmail(arg.Substring(3));
        }
        else if (arg.StartsWith("-b="))
        {
          // APP モード解析
          browserType = arg.Substring(3);
          // App mode holds only for the GOOGLE_CHROME_APP browser type and makes GenerateMailURL
          // prefix the result with --app=.
          inAppMode = (browserType == Clients.GOOGLE_CHROME_APP);
        }
        else
        {
          mailtoURL = arg;
        }
      }
      if (mailer == null)
      {
        return false;
      }
      if (String.IsNullOrEmpty(mailtoURL))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 対象の Webメール URL を作成するメソッドです。
    /// </summary>
    /// <param name="mailtoURL">解析する mailto: URL。</param>
    /// <returns>指定した Webメールの URL。</returns>
    private static string GenerateMailURL(string mailtoURL)
    {
      // The unmodified text is kept so the AOL and Zoho branches can detect a bare "mailto:".
      Webmail type = mailer.Type;
      String url;
      string originalURL = mailtoURL;

      // To フィールドにアドレスが入力されているか
      if (Regex.IsMatch(mailtoURL, "[?&]to="))
      {
        // URLのtoフィールドを展開 ( mailto:xxxx@xxxx.com?to=...)
        String toAfterMailto = Regex.Match(mailtoURL, "mailto:([^?]+)").Groups[1].Value;
        // Services in the first group always fold to= addresses into the mailto: part; the second
        // group does so only when that part already has an address; all others leave to=
        // untouched.
        Boolean isCombine = false;

        // 米Yahoo!メールのURLスキームはtoパラメータを無視するため(2009/03/04)
        if (type == Webmail.GmailBasic ||
            type == Webmail.Yahoo ||
            type == Webmail.YahooClassic ||
            type == Webmail.AOL ||
            type == Webmail.Zoho ||
            type == Webmail.BIGLOBE_STD ||
            type == Webmail.DaumSimple ||
            type == Webmail.Meta)
        {
          isCombine = true;
        }
        else if (type == Webmail.YahooJ ||
            type == Webmail.MyOpera ||
            type == Webmail.FastMail ||
            type == Webmail.ExciteJP ||
            type == Webmail.Daum ||
            type == Webmail.NAVER)
        {
          isCombine = (toAfterMailto != String.Empty);
        }

        if (isCombine)
        {
          string toAfterQuestion = Regex.Match(mailtoURL, "[?&]to=([^&]+)").Groups[1].Value;
          // Example: "mailto:a@x?to=b@y&subject=hi" gives toAfterMailto "a@x", toAfterQuestion
          // "b@y" and toString "a@x, b@y".
          string toString = (toAfterMailto == String.Empty) ? toAfterQuestion :
            (toAfterQuestion == String.Empty) ? toAfterMailto : (toAfterMailto + ", " + toAfterQuestion);
          if (toAfterMailto != toString)
          {
            mailtoURL = mailtoURL.Replace("mailto:" + toAfterMailto, "mailto:" + toString);
          }
          // Continuing the example, the URL becomes "mailto:a@x, b@y?subject=hi"; when to= is last
          // or follows &, the regex removes it with its leading separator instead.
          mailtoURL = mailtoURL.Contains("?to=" + toAfterQuestion + "&") ?
            mailtoURL.Replace("?to=" + toAfterQuestion + "&", "?") :
            Regex.Replace(mailtoURL, "[?&]to=" + Regex.Escape(toAfterQuestion), "");
        }
      }

      // ソースをそのまま設定する。
      url = mailtoURL;
      string encoding, subject, body;
      // YahooJ skips this re-encoding of subject and body.
      if (type != Webmail.YahooJ)
      {
        // エンコーディングの状態を確認し(decode)、
        // subjectとbodyの内容を一度全て取り出す。
        encoding = type == Webmail.ExciteJP ? "EUC-JP" : "UTF-8";
        subject = Regex.Match(url, @"[?&]subject=([^&]+)").Groups[1].Value;
        // The body is taken with GetBodyContent, not a simple pattern, because it may contain &
        // characters.
        body = GetBodyContent(url);

        // 置換前の文字列に%が含まれているとエンコーディングに失敗するので
        // subject, bodyの内容があれば、各々渡して置換 encodeを実行する。
        if (subject != String.Empty)
        {
          // String.Replace changes every occurrence of the subject text in the URL, not only the
          // parameter value.
          url = url.Replace(subject, Utility.Encode(subject, encoding));
        }
        if (body != String.Empty)
        {
          url = url.Replace(body, Utility.Encode(body, encoding));
        }
      }

      // 本文中の & をエスケープする。
      string fixedURL = EscapeBodyAmpersand(url);

      // Branches that set replaced produce the final query text, so the UrlEncode at the end is
      // skipped for them.
      bool replaced = false;
      if (type == Webmail.YahooJ)
      {
        // Only parameter names change for YahooJ; the result is URL-encoded as a whole later.
        fixedURL = Utility.Replace(fixedURL,
          new string[] { "([?&])subject=", "([?&])cc=", "([?&])bcc=", "([?&])body=", "([?&])to=" },
          new string[] { @"$1Subject=", @"$1Cc=", @"$1Bcc=", @"$1Body=", @"$1To=" });
      }
      else if (type == Webmail.ExciteJP)
      {
        var fixedURLWithoutScheme = fixedURL.Replace("mailto:", "");
        // The scheme is dropped and every ? or & before a parameter becomes & with an upper-case
        // name.
        fixedURL = Utility.Replace(fixedURLWithoutScheme, new[] { @"[?&]subject=", @"[?&]cc=", @"[?&]bcc=", @"[?&]body=", @"[?&]to=" },
          new[] { "&SUBJECT=", "&CC=", "&BCC=", "&BODY=", "&TO=" });
        replaced = true;
      }
      else if (type == Webmail.GmailBasic || type == Webmail.YahooClassic ||
          type == Webmail.AOLBasic || type == Webmail.MyOpera ||
          type == Webmail.BIGLOBE_STD || type == Webmail.YandexLight ||
          type == Webmail.DaumSimple)
      {
        // Example: "mailto:a@x?subject=hi" becomes "a@x&subject=hi".
        fixedURL = Regex.Replace(fixedURL.Replace("mailto:", ""), @"\?(subject|cc|bcc|body|to)=", @"&$1=");
        if (type == Webmail.AOLBasic)
        {
          fixedURL = fixedURL.Replace("&body=", "&plainbody=");
          // AOLBasic also renames body to plainbody and turns encoded CR and LF into %20.
          fixedURL = EscapePercentEncoding(fixedURL, "%20", "0d", "0a");
        }
        replaced = true;
      }
      else if (type == Webmail.Yahoo)
      {
        // The match includes the leading separator and "subject=", and only that span is
        // rewritten.
        string before = Regex.Match(fixedURL, "[?&]subject=([^&]+)").Value;
        if (before != String.Empty)
        {
          fixedURL = fixedURL.Replace(before,
            EscapePercentEncoding(before, "%20", "3f", "3d"));
        }
      }
      else if (type == Webmail.AOL)
      {
        string before = Regex.Match(fixedURL, "[?&]subject=([^&]+)").Value;
        if (before != String.Empty)
        {
          // The "%25$1" replacement re-encodes the percent sign, so "%3d" becomes "%253d" and
          // survives one later decode.
          fixedURL = fixedURL.Replace(before,
            EscapePercentEncoding(before, "%25$1", "25", "3d", "3f", "26"));
        }
        // A bare "mailto:" yields an empty value, leaving only the service URL.
        fixedURL = (originalURL == "mailto:") ? "" :
          EscapePercentEncoding(fixedURL, "%20", "0d", "0a");
        replaced = true;
      }
      else if (type == Webmail.FastMail)
      {
        fixedURL = EscapePercentEncoding(fixedURL, "%25$1", "26", "0d", "0a");
        // After escaping, each & before a parameter name becomes %26, so the separators stay
        // encoded.
        fixedURL = Regex.Replace(fixedURL, "&(subject|cc|bcc|body|to)=", "%26$1=");
        replaced = true;
      }
      else if (type == Webmail.Zoho)
      {
        fixedURL = (originalURL == "mailto:") ? "" :
          Regex.Replace(fixedURL, @"\?(subject|cc|bcc|body|to)=", @"&$1=");
        replaced = true;
      }
      else if (type == Webmail.Daum)
      {
        fixedURL = Regex.Replace(fixedURL, @"\?(subject|cc|bcc|body|to)=", @"&$1=");
        fixedURL = EscapePercentEncoding(fixedURL, "%25$1", "3d", "26");
        fixedURL = EscapePercentEncoding(fixedURL, "%20", "0d", "0a");
      }
      else if (type == Webmail.NAVER)
      {
        fixedURL = Regex.Replace(fixedURL, @"\?(subject|cc|bcc|body|to)=", @"&$1=");
        // NAVER drops encoded CR and LF entirely instead of replacing them.
        fixedURL = EscapePercentEncoding(fixedURL, "", "0d", "0a");
        replaced = true;
      }
      else if (type == Webmail.Onet)
      {
        fixedURL = EscapePercentEncoding(fixedURL, "%25$1", "25", "2b");
      }
      else if (type == Webmail.WP)
      {
        fixedURL = EscapePercentEncoding(fixedURL, "%25$1", "23", "2b", "26");
      }
      else if (type == Webmail.Meta)
      {
        fixedURL = Regex.Replace(fixedURL, @"&(subject|cc|bcc|body|to)=", "%26$1=");
        replaced = true;
      }
      else if (type == Webmail.Azet)
      {
        fixedURL = EscapePercentEncoding(fixedURL, "%25$1", "2b", "3f", "3d", "26");
      }
      else if (type == Webmail.InboxMail)
      {
        fixedURL = EscapePercentEncoding(fixedURL, "%25$1", "23", "2c", "2b", "3f", "3d", "26");
        fixedURL = EscapePercentEncoding(fixedURL, "%20", "0d", "0a", "28", "29");
        // InboxMail turns encoded CR, LF and parentheses into %20, then any literal parentheses
        // into spaces.
        fixedURL = fixedURL.Replace('(', ' ').Replace(')', ' ');
      }
      // UrlEncode encodes the whole remaining text, including "mailto:" and the ? and &
      // separators.
      string value = replaced ? fixedURL : HttpUtility.UrlEncode(fixedURL);
      if (type == Webmail.Yandex)
      {
        // For Yandex, encoded separators before parameter names are restored, so "%3fsubject%3d"
        // becomes "&subject=".
        value = Regex.Replace(value, @"%3[fF](subject|cc|bcc|body|to)%3[dD]", "&$1=");
      }

      string mailURL = mailer.URL + value;
      return inAppMode ? "--app=" + mailURL : mailURL;
    }

    /// <summary>
    /// Body の内容を取得します。
    /// </summary>
    /// <param name="url">Web メール URL。</param>
    /// <returns>Body の内容。</returns>
    private static string GetBodyContent(string url)
    {
      // The lazy match stops before the next &subject, &cc, &bcc or &to, so "body=a&b&subject=x"
      // gives "a&b"; when body is last the fallback takes the rest of the URL.
      string body = Regex.Match(url, "[?&]body=(.+?)(?=&(subject|cc|bcc|to)=)").Groups[1].Value;
      return body != String.Empty ? body :
        Regex.Match(url, @"[?&]body=(.+)").Groups[1].Value;
    }

    private static string EscapeBodyAmpersand(string url)
    {
      var body = GetBodyContent(url);
      // Only ampersands inside the body become %26; the replacement hits every occurrence of the
      // body text.
      return body.Contains("&") ? url.Replace(body, body.Replace("&", "%26")) : url;
    }

    private static string EscapePercentEncoding(string input, string replace, params string[] words)
    {
      // The words form a case-insensitive alternation of hex codes after %, and the replacement
      // can reuse the matched code as $1.
      return Regex.Replace(input, "%(" + String.Join("|", words) + ")", replace,
        RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// mailto: URL を確認表示します。
    /// </summary>
    /// <param name="url">mailto: URL。</param>
    /// <returns>ダイアログ結果が Yes だった場合は true、それ以外の場合は false。</returns>
    private static bool ShowConfirmMailtoURL(string url)
    {
      string to = Regex.Match(url, "mailto:([^?]+)").Groups[1].Value;
      string toQ = Regex.Match(url, "[?&]to=([^&]+)").Groups[1].Value;
      string cc = Regex.Match(url, "[?&]cc=([^&]+)").Groups[1].Value;
      string bcc = Regex.Match(url, "[?&]bcc=([^&]+)").Groups[1].Value;
      string subject = Regex.Match(url, "[?&]subject=([^&]+)").Groups[1].Value;
      string body = GetBodyContent(url);

      string message = string.Format(Resources.OpenMailtoLink, mailer.Name);

      // Addresses from the mailto: part and from to= are joined with ", ", with the not-specified
      // text if both are empty.
      to = (to == String.Empty) ? (toQ == String.Empty ? Resources.NotSpecified : toQ) :
        (toQ == String.Empty) ? to : (to + ", " + toQ);
      message += ("\n\n" + Resources.LabelTo + Utility.Decode(to));
      if (cc != String.Empty)
      {
        message += ("\n" + Resources.LabelCc + Utility.Decode(cc));
      }
      if (bcc != String.Empty)
      {
        message += ("\n" + Resources.LabelBcc + Utility.Decode(bcc));
      }
      if (subject != String.Empty)
      {
        message += ("\n" + Resources.LabelSubject + Utility.Decode(subject));
      }
      if (body != String.Empty)
      {
        message += ("\n\n" + Resources.LabelBody + "\n" + Utility.Decode(body));
      }

      // Visual styles are set right before the dialog.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      return MessageUtility.ShowConfirm(message) == DialogResult.Yes;
    }
  }
}
