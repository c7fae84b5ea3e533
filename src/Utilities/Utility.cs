/*
 * Gathers string helpers used across the program: joining registry keys and paths, quoting,
 * splitting a command line, wrapping values with a prefix and suffix, chained regex replacement,
 * and percent-encoding of mailto parts. Encode first passes its text through Decode, which tries a
 * fixed list of encodings in order. Decode keeps the first encoding whose decode-then-re-encode
 * round trip reproduces the input, judged escape by escape by EqualsAsHex. Text without a %XX
 * escape, or that fits no encoding, is returned unchanged, so it gets encoded as it stands.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace WebMailer.Utilities {
    static class Utility {
        // separator for registry key names
        internal const char KEY_SEPARATOR = '\\';

        internal static Font createFont(Font prototype) {
            return createFont(prototype, prototype.Style);
        }

        /// <summary>
        /// Copies family, size and unit from prototype and applies the given style. The charset
        /// argument is fixed, so every font made here uses it whatever the prototype carried.
        /// </summary>
        internal static Font createFont(Font prototype, FontStyle newStyle) {
            return new Font(prototype.FontFamily,
                        prototype.Size, newStyle, prototype.Unit,
                        128 /* SHIFTJIS_CHARSET */);
        }

        internal static String Join(String separator, params String[] value) {
            return String.Join(separator, value);
        }

        internal static String Join(char separator, params String[] value) {
            return String.Join(separator.ToString(), value);
        }

        internal static String JoinKey(params String[] keys) {
            return Join(KEY_SEPARATOR, keys);
        }

        /// <summary>
        /// Folds the parts left to right with Path.Combine, so ("a", "b", "c") gives a\b\c on
        /// Windows. A call with no parts returns String.Empty. A rooted later part makes
        /// Path.Combine drop everything before it.
        /// </summary>
        internal static String JoinPath(params String[] paths) {
            String path = null;

            foreach (String path2 in paths) {
                if (path == null) {
                    path = path2;
                }
                else {
                    path = Path.Combine(path, path2);
                }
            }

            if (path != null)
                return path;
            else
                return String.Empty; // never null

        }

        /// <summary>
        /// Adds a quote only on a side that lacks one. For example, abc becomes "abc", and "abc
        /// keeps its single leading quote and gains a closing one.
        /// </summary>
        internal static String DoubleQuote(String str) {
            // never null
            if (String.IsNullOrEmpty(str))
                return String.Empty;

            // not null
            const String QUOTE = "\"";
            return (str.StartsWith(QUOTE) ? String.Empty : QUOTE)
                    + str + (str.EndsWith(QUOTE) ? String.Empty : QUOTE);
        }

        /// <summary>
        /// Splits on spaces, then rebuilds quoted runs by popping the last argument and pushing it
        /// back joined to the next piece. Example: a "b c" d yields a, "b c", d, with the quotes
        /// kept; runs of spaces inside quotes come back as one. A piece ending in a quote closes
        /// the run even if it also starts with one, so "x" stays a single argument. The stack
        /// returns items last-pushed first, hence the reverse.
        /// </summary>
        internal static String[] SplitArguments(String args) {
            Stack<String> arguments = new Stack<String>();
            bool isInDoubleQuotes = false;

            foreach (String arg in args.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
                if (isInDoubleQuotes)
                    arguments.Push(arguments.Pop() + " " + arg);
                else
                    arguments.Push(arg);

                if (arg[arg.Length - 1] == '"')
                    isInDoubleQuotes = false;
                else if (arg[0] == '"')
                    isInDoubleQuotes = true;
            }

            String[] args2 = arguments.ToArray();
            Array.Reverse(args2);
            return args2;
        }

        /// <summary>
        /// Produces one string per element as prefix + element + suffix. A null prefix or suffix
        /// counts as empty, and String.Concat also treats a null element as empty. Example:
        /// Append("[", "]", 1, 2) gives [1] and [2].
        /// </summary>
        internal static String[] Append(Object prefix, Object suffix, params Object[] array) {
            if (prefix == null) {
                prefix = String.Empty;
            }
            if (suffix == null) {
                suffix = String.Empty;
            }

            String[] str = new String[array.Length];
            for (int i = 0; i < array.Length; i++) {
                str[i] = String.Concat(prefix, array[i], suffix);
            }

            return str;
        }

        internal static String[] AppendPrefix(Object prefix, params Object[] array) {
            return Append(prefix, null, array);
        }

        internal static String[] AppendSuffix(Object suffix, params Object[] array) {
            return Append(null, suffix, array);
        }

        /// <summary>
        /// Applies each pattern with its paired replacement in order, so a later pattern sees text
        /// already changed by earlier ones. The replacements array must be at least as long as
        /// patterns.
        /// </summary>
        internal static String Replace(string input, string[] patterns, string[] replacements) {
            for (int i = 0; i < patterns.Length; i++) {
                input = Regex.Replace(input, patterns[i], replacements[i]);
            }

            return input;
        }

        private readonly static String[] encodingNames = { "ISO-2022-JP", "UTF-8", "EUC-JP", "Shift_JIS" };

        /// <summary>
        /// Decoding first means input that is already percent-encoded is re-encoded in the target
        /// encoding instead of having its % signs escaped a second time. The + to %20 swap turns
        /// UrlEncode's spaces into %20.
        /// </summary>
        internal static String Encode(String str, String encoding) {
            return HttpUtility.UrlEncode(Decode(str), Encoding.GetEncoding(encoding)).Replace("+", "%20");
        }

        /// <summary>
        /// For each name in encodingNames, in order, it decodes, re-encodes and keeps the decoded
        /// text if EqualsAsHex finds both forms equal. The first encoding that fits wins, so order
        /// matters when the bytes are valid in several encodings.
        /// </summary>
        internal static String Decode(String str) {
            if (Regex.IsMatch(str, percentEncoding)) {
                foreach (String name in encodingNames) {
                    Encoding encoding = Encoding.GetEncoding(name);

                    String decoded = HttpUtility.UrlDecode(str, encoding);
                    String encoded;
                    try {
                        encoded = HttpUtility.UrlEncode(decoded, encoding).Replace("+", "%20");
                    }
                    catch (IndexOutOfRangeException) {
                        // Mono's ISO-2022-JP encoder throws on some text; that encoding does not fit.
                        continue;
                    }

                    if (EqualsAsHex(str, encoded)) {
                        return decoded;
                    }
                }
            }

            return str;
        }

        private const String percentEncoding = "%[0-9a-fA-F][0-9a-fA-F]";

        /// <summary>
        /// Splits both strings into tokens of one %XX escape or one character; the capture group
        /// keeps them, with empty strings between. Token counts must match. Unequal tokens still
        /// match when both reduce to the same escape ignoring case, e.g. %2f against %2F, or a
        /// literal @ against %40 via Uri.HexEscape.
        /// </summary>
        private static bool EqualsAsHex(string str1, string str2) {
            String[] strs1 = Regex.Split(str1, "(" + percentEncoding + "|.)");
            String[] strs2 = Regex.Split(str2, "(" + percentEncoding + "|.)");
            if (strs1.Length != strs2.Length) {
                return false;
            }

            for (int i = 0; i < strs1.Length; i++) {
                if (!strs1[i].Equals(strs2[i])) {
                    string hex1 = (Regex.IsMatch(strs1[i], percentEncoding)
                                    ? strs1[i]
                                    : Uri.HexEscape(strs1[i][0]));
                    string hex2 = (Regex.IsMatch(strs2[i], percentEncoding)
                                    ? strs2[i]
                                    : Uri.HexEscape(strs2[i][0]));

                    if (!String.Equals(hex1, hex2, StringComparison.OrdinalIgnoreCase)) {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
