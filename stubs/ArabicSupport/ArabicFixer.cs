// Replacement of ArabicSupport: shapes Arabic letters into their joined presentation forms and lays the text out right to left.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Presentation forms of each joining letter, in Unicode's order: isolated, final, initial, medial.
        // Right-joining letters have only the first two.
        static readonly Dictionary<char, string> forms = new Dictionary<char, string>();

        static void Add(int first, int last, int form, int count)
        {
            for (int c = first; c <= last; c++, form += count) {
                var f = new char[count];
                for (int k = 0; k < count; k++) f[k] = (char)(form + k);
                forms[(char)c] = new string(f);
            }
        }

        static ArabicFixer()
        {
            Add(0x0622, 0x0625, 0xFE81, 2); // alef with madda and hamzas, waw with hamza
            Add(0x0626, 0x0626, 0xFE89, 4); // yeh with hamza
            Add(0x0627, 0x0627, 0xFE8D, 2); // alef
            Add(0x0628, 0x0628, 0xFE8F, 4); // beh
            Add(0x0629, 0x0629, 0xFE93, 2); // teh marbuta
            Add(0x062A, 0x062E, 0xFE95, 4); // teh .. khah
            Add(0x062F, 0x0632, 0xFEA9, 2); // dal .. zain
            Add(0x0633, 0x063A, 0xFEB1, 4); // seen .. ghain
            Add(0x0641, 0x0647, 0xFED1, 4); // feh .. heh
            Add(0x0648, 0x0648, 0xFEED, 2); // waw
            forms['\u0649'] = "\uFEEF\uFEF0\uFBE8\uFBE9"; // alef maksura
            Add(0x064A, 0x064A, 0xFEF1, 4); // yeh
            Add(0x067E, 0x067E, 0xFB56, 4); // peh
            Add(0x0686, 0x0686, 0xFB7A, 4); // tcheh
            Add(0x0698, 0x0698, 0xFB8A, 2); // jeh
            Add(0x06A9, 0x06A9, 0xFB8E, 4); // keheh
            Add(0x06AF, 0x06AF, 0xFB92, 4); // gaf
            Add(0x06CC, 0x06CC, 0xFBFC, 4); // farsi yeh
        }

        const char Lam = '\u0644', Tatweel = '\u0640', Zwj = '\u200D';

        /// Isolated form of lam followed by each alef; the final form is the next code point.
        static int LamAlef(char alef)
        {
            switch (alef) {
                case '\u0622': return 0xFEF5;
                case '\u0623': return 0xFEF7;
                case '\u0625': return 0xFEF9;
                case '\u0627': return 0xFEFB;
                default: return 0;
            }
        }

        static bool Transparent(char c)
        {
            return CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;
        }

        /// The letter joins the one after it (dual-joining letters, tatweel, zero width joiner).
        static bool JoinsNext(char c)
        {
            string f;
            return c == Tatweel || c == Zwj || (forms.TryGetValue(c, out f) && f.Length == 4);
        }

        /// The letter joins the one before it (every joining letter, tatweel, zero width joiner).
        static bool JoinsPrevious(char c)
        {
            return c == Tatweel || c == Zwj || forms.ContainsKey(c);
        }

        public static string Fix(string str, bool showTatweel = false, bool useHinduNumbers = false)
        {
            if (string.IsNullOrEmpty(str)) return str;
            if (!showTatweel) str = str.Replace(Tatweel.ToString(), "");
            var lines = Shape(str, useHinduNumbers).Split('\n');
            for (int i = 0; i < lines.Length; i++) lines[i] = Visual(lines[i]);
            return string.Join("\n", lines);
        }

        static string Shape(string s, bool hinduNumbers)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                string f;
                if (!forms.TryGetValue(c, out f)) {
                    sb.Append(hinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + c - '0') : c);
                    continue;
                }
                int p = i - 1, n = i + 1;
                while (p >= 0 && Transparent(s[p])) p--;
                while (n < s.Length && Transparent(s[n])) n++;
                bool prev = p >= 0 && JoinsNext(s[p]);
                if (c == Lam && n < s.Length && LamAlef(s[n]) != 0) {
                    sb.Append((char)(LamAlef(s[n]) + (prev ? 1 : 0)));
                    sb.Append(s, i + 1, n - i - 1);
                    i = n;
                    continue;
                }
                bool next = f.Length == 4 && n < s.Length && JoinsPrevious(s[n]);
                sb.Append(f[prev && next ? 3 : next ? 2 : prev ? 1 : 0]);
            }
            return sb.ToString();
        }

        static bool Arabic(char c)
        {
            return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        /// Left-to-right runs are letters and digits that are not Arabic, with the neutrals between them,
        /// and signs such as % written next to a number.
        static bool[] LeftToRight(string line)
        {
            var ltr = new bool[line.Length];
            for (int i = 0; i < line.Length; i++)
                ltr[i] = char.IsDigit(line[i]) || (char.IsLetter(line[i]) && !Arabic(line[i]));
            for (int i = 0; i < line.Length; i++) {
                if (ltr[i] || Arabic(line[i]) || char.IsLetter(line[i])) continue;
                int p = i - 1, n = i + 1;
                while (p >= 0 && !ltr[p] && !Arabic(line[p])) p--;
                while (n < line.Length && !ltr[n] && !Arabic(line[n]) && !char.IsLetter(line[n])) n++;
                bool sign = "%$#°€£+-".IndexOf(line[i]) >= 0
                    && ((i > 0 && char.IsDigit(line[i - 1])) || (i + 1 < line.Length && char.IsDigit(line[i + 1])));
                ltr[i] = sign || (p >= 0 && ltr[p] && n < line.Length && ltr[n]);
            }
            return ltr;
        }

        /// Visual order of a right-to-left line: runs reversed, right-to-left characters reversed with their marks kept
        /// after them and brackets mirrored, left-to-right runs kept as they are.
        static string Visual(string line)
        {
            var ltr = LeftToRight(line);
            var sb = new StringBuilder(line.Length);
            int i = line.Length - 1;
            while (i >= 0) {
                int j = i;
                if (ltr[i]) {
                    while (j >= 0 && ltr[j]) j--;
                    sb.Append(line, j + 1, i - j);
                } else {
                    while (j > 0 && Transparent(line[j]) && !ltr[j - 1]) j--;
                    sb.Append(Mirror(line[j])).Append(line, j + 1, i - j);
                    j--;
                }
                i = j;
            }
            return sb.ToString();
        }

        static char Mirror(char c)
        {
            int k = "()[]{}<>".IndexOf(c);
            return k < 0 ? c : ")(][}{><"[k];
        }
    }
}
