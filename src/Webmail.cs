/*
 * Defines the web mail services the program offers for mailto links. Each is a Client built from a
 * key, a display name, a command address and an icon path, plus its own compose URL and
 * description. Every compose URL here ends with "=", ready for a value to follow. Static instances
 * are created in declaration order; the static constructor then groups them into per-language
 * lists, attaches localized names, and fills the configured domain into the Google Apps addresses.
 * GetWebmails picks a language list, GetWebmail finds one entry by key, and Name chooses a display
 * name by the current locale.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static WebMailer.Clients;
using WebMailer.Properties;
using WebMailer.Utilities;

namespace WebMailer {
    internal class Webmail : Client {
        /// <summary>
        /// The five-argument form uses the key as the icon name too, so this entry's icon file is
        /// Gmail.ico under Resources in the startup folder.
        /// </summary>
        internal static readonly Webmail Gmail = new Webmail(
            "Gmail", "Gmail (Google Mail)",
            "http://mail.google.com/",
            "http://mail.google.com/?extsrc=mailto&url=",
            Resources.GmailDesc);

        internal static readonly Webmail GmailBasic = new Webmail(
            "Gmail Basic", "Gmail (Google Mail, Basic HTML view)",
            "http://mail.google.com/?ui=html",
            "http://mail.google.com/?ui=html&v=b&cs=wh&to=",
            Resources.GmailDesc);

        /// <summary>
        /// Both addresses hold a {0} placeholder, which the static constructor fills with the
        /// configured domain through FormatURL. With no domain set, the placeholder stays in them.
        /// </summary>
        internal static readonly Webmail GoogleApps = new Webmail(
            "Google Apps", "Gmail (Google Mail, Google Apps)",
            "http://mail.google.com/a/{0}/",
            "http://mail.google.com/a/{0}/?extsrc=mailto&url=",
            Resources.GoogleAppsDesc);

        /// <summary>
        /// The leading GoogleApps argument becomes this entry's Type, while key, name, addresses
        /// and icon stay its own. Its compose address already names a fixed domain, and FormatURL
        /// is never called on it.
        /// </summary>
        private static readonly Webmail au = new Webmail(
            GoogleApps, "au one Mail", "au one メール",
            "http://mail.auone.jp/",
            "http://mail.google.com/a/auone.jp/?extsrc=mailto&url=",
            Resources.auDesc);

        private static readonly Webmail livedoor = new Webmail(
            GoogleApps, "livedoor Mail", "livedoor メール",
            "http://gmail.livedoor.com/",
            "http://mail.google.com/a/livedoor.com/?extsrc=mailto&url=",
            Resources.livedoorDesc);

        /// <summary>
        /// The null name is passed to Client unchanged. Name returns Client's value unless AddName
        /// supplies one for the current locale.
        /// </summary>
        internal static readonly Webmail Hotmail = new Webmail(
            "Windows Live Hotmail", null,
            "http://mail.live.com/",
            "http://mail.live.com/?rru=compose&to=",
            Resources.HotmailDesc);

        /// <summary>
        /// Shares Hotmail's start page and compose address; only key, name, description, icon and
        /// Type differ.
        /// </summary>
        private static readonly Webmail Infoseek = new Webmail(Hotmail,
            "Infoseek Mail", "Infoseek メール",
            "http://mail.live.com/",
            "http://mail.live.com/?rru=compose&to=",
            Resources.InfoseekDesc);

        internal static readonly Webmail Yahoo = new Webmail(
            "Yahoo! Mail", null,
            "http://mail.yahoo.com/",
            "http://compose.mail.yahoo.com/?to=",
            Resources.YahooDesc);

        internal static readonly Webmail YahooClassic = new Webmail(
            "Yahoo! Mail Classic", null,
            "http://mc1.mail.yahoo.com/mc/launch",
            "http://mc1.mail.yahoo.com/mc/compose?to=",
            Resources.YahooClassicDesc);

        internal static readonly Webmail YahooJ = new Webmail(
            "Yahoo JAPAN Mail", "Yahoo!メール",
            "http://mail.yahoo.co.jp/",
            "http://compose.mail.yahoo.co.jp/?To=",
            Resources.YahooJDesc);

        internal static readonly Webmail AOL = new Webmail(
            "AOL Mail", null,
            "http://mail.aol.com/",
            "http://mail.aol.com/compose-message.aspx?to=",
            Resources.AOLDesc);

        private static readonly Webmail AOLJP = new Webmail(AOL,
            "AOLJP Mail", "AOLメール",
            "http://mail.aol.jp/",
            "http://mail.aol.jp/compose-message.aspx?to=",
            Resources.AOLJPDesc);

        internal static readonly Webmail AOLBasic = new Webmail(
            "AOL Mail Basic", "AOL Mail (Basic Version)",
            "http://basic.mail.aol.com/",
            "http://mail.aol.com/lite/compose.aspx?to=",
            Resources.AOLDesc);

        /// <summary>
        /// The trailing argument gives an icon name different from the key, so this entry uses the
        /// icon file named after AOL Mail Basic rather than its own key.
        /// </summary>
        private static readonly Webmail AOLJPBasic = new Webmail(AOLBasic,
            "AOLJP Mail Basic", "AOLメール (Basic バージョン)",
            "http://basic.mail.aol.jp/",
            "http://mail.aol.jp/lite/compose.aspx?to=",
            Resources.AOLJPDesc, "AOL Mail Basic");

        internal static readonly Webmail MyOpera = new Webmail(
            "My Opera Mail", null,
            "http://mail.opera.com/",
            "https://mail.opera.com/m/#/compose?to=",
            Resources.MyOperaDesc);

        internal static readonly Webmail Zoho = new Webmail(
            "Zoho Mail", null,
            "http://mail.zoho.com/",
            "http://zmail.zoho.com/compose.do?mode=compose&ct=",
            Resources.ZohoDesc);

        private static readonly Webmail ZohoJP = new Webmail(Zoho,
            "ZohoJP Mail", "Zoho メール",
            "http://zoho.jp/mail/signin.html",
            "http://zmail.zoho.com/compose.do?mode=compose&ct=",
            Resources.ZohoJPDesc);

        internal static readonly Webmail FastMail = new Webmail(
            "FastMail", null,
            "http://fastmail.fm/",
            "http://fastmail.fm/action/compose/?mailto=",
            Resources.FastMailDesc);

        /// <summary>
        /// Shares FastMail's compose address and differs only in the start page's query string. Its
        /// Type is FastMail.
        /// </summary>
        private static readonly Webmail OperaMail = new Webmail(FastMail,
            "Opera Web Mail", null,
            "http://fastmail.fm/?UDm=73653",
            "http://fastmail.fm/action/compose/?mailto=",
            Resources.OperaMailDesc);

        internal static readonly Webmail ExciteJP = new Webmail(
            "ExciteJP Mail", "エキサイトメール",
            "http://mail.excite.co.jp/",
            "http://mail.excite.co.jp/?view=mail_write&TO=",
            Resources.ExciteJPDesc);

        /// <summary>
        /// The two BIGLOBE top-level entries differ in their addresses but share one icon file. The
        /// beta entries below take them as their Type.
        /// </summary>
        internal static readonly Webmail BIGLOBE_ADV = new Webmail(
            "BIGLOBE Mail ADV", "BIGLOBEメール (アドバンスト版)",
            "https://webmail.sso.biglobe.ne.jp/?client=advanced",
            "https://webmail.sso.biglobe.ne.jp/?client=advanced&view=compose&to=",
            Resources.BIGLOBEDesc, "BIGLOBE Mail");

        internal static readonly Webmail BIGLOBE_STD = new Webmail(
            "BIGLOBE Mail STD", "BIGLOBEメール (標準版)",
            "https://webmail.sso.biglobe.ne.jp/h/",
            "https://webmail.sso.biglobe.ne.jp/?client=standard&action=compose&to=",
            Resources.BIGLOBEDesc, "BIGLOBE Mail");

        private static readonly Webmail BIGLOBE_BetaADV = new Webmail(BIGLOBE_ADV,
            "BIGLOBE Mail Beta ADV", "BIGLOBEメールベータ (アドバンスト版)",
            "https://beta.webmail.sso.biglobe.ne.jp/?client=advanced",
            "https://beta.webmail.sso.biglobe.ne.jp/?client=advanced&view=compose&to=",
            Resources.BIGLOBEDesc, "BIGLOBE Mail");

        private static readonly Webmail BIGLOBE_BetaSTD = new Webmail(BIGLOBE_STD,
            "BIGLOBE Mail Beta STD", "BIGLOBEメールベータ (標準版)",
            "https://beta.webmail.sso.biglobe.ne.jp/h/",
            "https://beta.webmail.sso.biglobe.ne.jp/?client=standard&action=compose&to=",
            Resources.BIGLOBEDesc, "BIGLOBE Mail");

        internal static readonly Webmail Yandex = new Webmail(
            "Yandex.Mail", null,
            "http://mail.yandex.com/",
            "http://mail.yandex.com/compose?mailto=",
            Resources.YandexDesc);

        private static readonly Webmail YandexRu = new Webmail(Yandex,
            "YandexRu.Mail", "Яндекс.Почта",
            "http://mail.yandex.ru/",
            "http://mail.yandex.ru/compose?mailto=",
            Resources.YandexRuDesc);

        /// <summary>
        /// Its Type is Yandex, but its icon comes from the YandexRu.Mail file while its key stays
        /// distinct.
        /// </summary>
        private static readonly Webmail YandexUk = new Webmail(Yandex,
            "YandexUk.Mail", "Яндекс.Пошта",
            "http://mail.yandex.ua/",
            "http://mail.yandex.ua/compose?mailto=",
            Resources.YandexUkDesc, "YandexRu.Mail");

        internal static readonly Webmail YandexLight = new Webmail(
            "Yandex.Mail Light", "Yandex.Mail (Light version)",
            "http://mail.yandex.com/lite/",
            "http://mail.yandex.com/lite/compose?to=",
            Resources.YandexDesc, "Yandex.Mail");

        private static readonly Webmail YandexRuLight = new Webmail(YandexLight,
            "YandexRu.Mail Light", "Яндекс.Почта (Легкая версия)",
            "http://mail.yandex.ru/lite/",
            "http://mail.yandex.ru/lite/compose?to=",
            Resources.YandexRuDesc, "YandexRu.Mail");

        /// <summary>
        /// Uses the Russian description resource, as YandexRuLight does, and its Type is
        /// YandexLight.
        /// </summary>
        private static readonly Webmail YandexUkLight = new Webmail(YandexLight,
            "YandexUk.Mail Light", "Яндекс.Пошта (Легка версія)",
            "http://mail.yandex.ua/lite/",
            "http://mail.yandex.ua/lite/compose?to=",
            Resources.YandexRuDesc, "YandexRu.Mail");

        internal static readonly Webmail MailRu = new Webmail(
            "@Mail.Ru", null,
            "http://e.mail.ru/cgi-bin/msglist",
            "http://e.mail.ru/cgi-bin/sentmsg?mailto=",
            Resources.MailRuDesc);

        internal static readonly Webmail Daum = new Webmail(
            "Daum Mail", "다음 메일 (한메일)",
            "http://mail.daum.net/",
            "http://mail.daum.net/hanmail/Goto.daum?cmd=compose&value=",
            Resources.DaumDesc);

        internal static readonly Webmail DaumSimple = new Webmail(
            "Daum Mail Simple", "다음 메일 (한메일, Simple 메일)",
            "http://mail.daum.net/hanmailex/simple/Top.daum",
            "http://mail.daum.net/hanmailex/simple/Compose.daum?to=",
            Resources.DaumDesc, "Daum Mail");

        internal static readonly Webmail NAVER = new Webmail(
            "NAVER Mail", "네이버 메일",
            "http://mail.naver.com/",
            "http://mail.naver.com/write_popup3.nhn?cmd=compose&to=",
            Resources.NAVERDesc);

        internal static readonly Webmail INTERIA = new Webmail(
            "Poczta INTERIA.PL", null,
            "http://poczta.interia.pl/",
            "http://poczta.interia.pl/mh/?mailto=",
            Resources.INTERIADesc);

        internal static readonly Webmail Onet = new Webmail(
            "OnetPoczta", null,
            "http://poczta.onet.pl/",
            "http://poczta.onet.pl/napisz.html?uri=",
            Resources.OnetDesc);

        internal static readonly Webmail WP = new Webmail(
            "Poczta WP", "Poczta WP (Wirtualna Polska)",
            "http://poczta.wp.pl/",
            "http://poczta.wp.pl/napisz.html?url=",
            Resources.WPDesc);

        internal static readonly Webmail Meta = new Webmail(
            "MetaMail", "МетаПочта",
            "http://webmail.meta.ua/",
            "http://webmail.meta.ua/compose.php?mail_to=",
            Resources.MetaDesc);

        internal static readonly Webmail IUA = new Webmail(
            "Mail I.UA", null,
            "http://mbox.i.ua/",
            "http://mbox.i.ua/compose/?mailto=",
            Resources.IUADesc);

        internal static readonly Webmail Seznam = new Webmail(
            "Seznam E-mail", null,
            "http://email.seznam.cz/",
            "http://email.seznam.cz/newMessageScreen?mailto=",
            Resources.SeznamDesc);

        internal static readonly Webmail Azet = new Webmail(
            "E-mail Azet.sk", null,
            "http://email.azet.sk/MailList.phtml",
            "http://email.azet.sk/MailSend.phtml?url=",
            Resources.AzetDesc);

        internal static readonly Webmail InboxMail = new Webmail(
            "Inbox.Mail", "Inbox.Mail (Inbox.lv)",
            "http://mail.inbox.lv/",
            "http://www.inbox.lv/rfc2368/?value=",
            Resources.InboxMailDesc);

        /// <summary>
        /// Maps each language key to the services offered for it, in display order. The same
        /// instance appears in several lists, so a change through FormatURL or AddName shows
        /// wherever it is listed.
        /// </summary>
        private static readonly Dictionary<string, Webmail[]> Webmails = new Dictionary<string, Webmail[]>();

        /// <summary>
        /// Null for a top-level entry; the sub constructors set it, and Type reads it.
        /// </summary>
        private Webmail type;
        /// <summary>
        /// Localized display names by language key. The dictionary is created on the first AddName
        /// call and stays null for entries that have none.
        /// </summary>
        private Dictionary<string, string> names;

        /// <summary>
        /// Runs after every field initializer above, so each referenced instance already exists.
        /// Every instance is placed in at least one list, and the private ones are reachable from
        /// outside only through these lists or GetWebmail.
        /// </summary>
        static Webmail() {
            Webmails["en"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                MyOpera, Zoho, AOL, AOLBasic,
                YahooClassic, FastMail, OperaMail, Yandex, YandexLight,
                IUA, InboxMail
            };
            Webmails["ja"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, MyOpera,
                ZohoJP, AOLJP, AOLJPBasic, YahooJ, livedoor,
                au, Infoseek, ExciteJP,
                BIGLOBE_ADV, BIGLOBE_STD, BIGLOBE_BetaADV, BIGLOBE_BetaSTD,
            };
            Webmails["ru"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                MyOpera, Zoho, YandexRu, YandexRuLight,
                MailRu, Meta, IUA, InboxMail
            };
            Webmails["ko"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                Zoho, Daum, DaumSimple, NAVER
            };
            Webmails["pl"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                MyOpera, Zoho, INTERIA, Onet, WP
            };
            Webmails["uk"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                MyOpera, Zoho, YandexUk, YandexUkLight,
                Meta, IUA
            };
            Webmails["cs"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                MyOpera, Seznam
            };
            Webmails["sk"] = new Webmail[] {
                Gmail, GmailBasic, GoogleApps, Hotmail, Yahoo,
                MyOpera, Azet
            };

            // Names are attached to the shared instances, so a name added under ja applies in
            // every list holding that entry. Name selects by CurrentLocale, not by the list the
            // entry came from.
            Gmail.AddName("ja", "Gmail (Google メール)");
            Gmail.AddName("ko", "Gmail (G메일)");
            GmailBasic.AddName("ja", "Gmail (Google メール, 簡易 HTML 形式)");
            GmailBasic.AddName("ru", "Gmail (Google Mail, Базовая HTML-версия)");
            GmailBasic.AddName("ko", "Gmail (G메일, 기본 HTML 보기)");
            GmailBasic.AddName("pl", "Gmail (Google Mail, Widok podstawowy HTML)");
            GmailBasic.AddName("uk", "Gmail (Google Mail, Базова HTML-версія)");
            GmailBasic.AddName("cs", "Gmail (Google Mail, Základní zobrazení HTML)");
            GmailBasic.AddName("sk", "Gmail (Google Mail, Základné zobrazenie HTML)");
            GoogleApps.AddName("ja", "Gmail (Google メール, Google Apps)");
            GoogleApps.AddName("ko", "Gmail (G메일, Google Apps)");
            Hotmail.AddName("ko", "Windows Live Hotmail (윈도 라이브 핫메일)");
            Yahoo.AddName("ru", "Yahoo! Почта (Yahoo! Mail)");
            Yahoo.AddName("ko", "야후! 메일 (Yahoo! 메일)");
            Yahoo.AddName("pl", "Poczta Yahoo! (Yahoo! Mail)");
            Zoho.AddName("ru", "Zoho Почта (Zoho Mail)");
            Zoho.AddName("ko", "조호 메일 (Zoho 메일)");
            Meta.AddName("uk", "МетаПошта");
            IUA.AddName("ru", "Почту I.UA");
            IUA.AddName("uk", "Пошта I.UA");

            // create google apps url by value of settings
            if (!String.IsNullOrEmpty(Settings.Default.GoogleAppsDomain)) {
                // Fills both GoogleApps addresses once, when the class is first used. Because
                // FormatURL overwrites the stored strings, a setting changed later has no effect
                // until the next start.
                GoogleApps.FormatURL(Settings.Default.GoogleAppsDomain);
            }
        }

        /// <summary>
        /// Finds a service by key across all locale lists and returns the first match. Returns null
        /// for a null, empty or unknown key. The key may be a registry key name, so it is matched
        /// without regard to case, as the registry treats it (Mono's lists it in lower case).
        /// </summary>
        internal static Webmail GetWebmail(String key) {
            // Every key in this class is distinct even ignoring case, so the result does not
            // depend on dictionary order. Any listed entry is found whatever the current locale,
            // e.g. a ja-only key while the locale is en.
            if (!String.IsNullOrEmpty(key)) {
                foreach (Webmail[] webmails in Webmails.Values) {
                    foreach (Webmail webmail in webmails) {
                        if (String.Equals(key, webmail.Key, StringComparison.OrdinalIgnoreCase))
                            return webmail;
                    }
                }
            }

            return null;
        }

        internal static Webmail[] GetWebmails(Locale locale) {
            // A locale key without its own list gets the en list. The stored array itself is
            // returned, so changing its elements changes that list for every caller.
            return Webmails[Webmails.ContainsKey(locale.Key) ? locale.Key : "en"];
        }

        /// <summary>
        /// Looked up on each read, so switching CurrentLocale changes names without rebuilding
        /// anything. Example: Gmail gives its ja name under ja, and under ru, which has no entry,
        /// it falls back to Client's name.
        /// </summary>
        internal override string Name {
            // Name changes by CurrentLocale
            get {
                String key = CurrentLocale.Key;
                return (names != null && names.ContainsKey(key) ? names[key] : base.Name);
            }
        }

        internal Webmail Type {
            // Returns the parent for a sub entry and the entry itself otherwise; the link goes
            // only one level. Example: YandexRuLight.Type is YandexLight, and YandexLight.Type is
            // YandexLight, never Yandex.
            get { return (type != null ? type : this); }
        }

        /// <summary>
        /// The private setter means only the constructor and FormatURL change it.
        /// </summary>
        internal String URL { get; private set; }
        internal String Desc { get; private set; }

        /// <summary> Main Constructor </summary>
        internal Webmail(
            String key, String name,
            String command, String url, String desc, String icon
        ) : base(key, name, command, Utility.JoinPath(Application.StartupPath, "Resources", icon) + ".ico") {
            // The base call builds the icon path as the startup folder, then Resources, then the
            // icon name plus .ico. For example, icon Zoho Mail gives Zoho Mail.ico in that folder.
            URL = url;
            Desc = desc;
        }

        /// <summary> Sub Constructor </summary>
        internal Webmail(
            Webmail type, String key, String name,
            String command, String url, String desc, String icon
        ) :
            this(key, name, command, url, desc, icon) {
            // Set after the chained constructor has finished, so every other value comes from the
            // main constructor.
            this.type = type;
        }

        /// <summary> Simple Constructor </summary>
        internal Webmail(
            String key, String name,
            String command, String url, String desc) :
            this(key, name, command, url, desc, key) {
        }

        /// <summary> Simple Sub Constructor </summary>
        internal Webmail(
            Webmail type, String key, String name,
            String command, String url, String desc) :
            this(type, key, name, command, url, desc, key) {
        }

        /// <summary> additional method for Google Apps </summary>
        internal void FormatURL(String arg) {
            // Overwrites both stored strings, so the {0} placeholder is gone after the first call
            // and a second call finds nothing to replace. Both strings are read as format strings,
            // so any literal brace in them must be doubled.
            Command = String.Format(Command, arg);
            URL = String.Format(URL, arg);
        }

        /// <summary> additional method for Localized Name </summary>
        internal void AddName(String locale, String name) {
            // Created lazily, so entries without localized names keep names null. A repeated
            // locale overwrites the earlier name.
            if (names == null) {
                names = new Dictionary<string, string>();
            }
            names[locale] = name;
        }
    }
}
