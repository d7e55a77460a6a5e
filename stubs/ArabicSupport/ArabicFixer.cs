// Stand-in for the Arabic text fixer plug-in (ArabicSupport.ArabicFixer): turns Arabic in reading order into
// what a left-to-right text component must show: contextual presentation forms (Unicode Arabic Presentation
// Forms-B, and -A for the Persian letters), lam-alef ligatures, right-to-left runs reversed for display,
// tashkeel kept on request, ASCII digits as Arabic-Indic digits on request.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		// Base letter -> its forms: isolated, final, initial, medial. Letters that never join to the following letter
		// have two forms (isolated, final); hamza has one. Tatweel joins on both sides and keeps its own code point.
		static readonly Dictionary<char, string> forms = new Dictionary<char, string> {
			{ '\u0621', "\uFE80" },                     // hamza
			{ '\u0622', "\uFE81\uFE82" },               // alef with madda above
			{ '\u0623', "\uFE83\uFE84" },               // alef with hamza above
			{ '\u0624', "\uFE85\uFE86" },               // waw with hamza above
			{ '\u0625', "\uFE87\uFE88" },               // alef with hamza below
			{ '\u0626', "\uFE89\uFE8A\uFE8B\uFE8C" },   // yeh with hamza above
			{ '\u0627', "\uFE8D\uFE8E" },               // alef
			{ '\u0628', "\uFE8F\uFE90\uFE91\uFE92" },   // beh
			{ '\u0629', "\uFE93\uFE94" },               // teh marbuta
			{ '\u062A', "\uFE95\uFE96\uFE97\uFE98" },   // teh
			{ '\u062B', "\uFE99\uFE9A\uFE9B\uFE9C" },   // theh
			{ '\u062C', "\uFE9D\uFE9E\uFE9F\uFEA0" },   // jeem
			{ '\u062D', "\uFEA1\uFEA2\uFEA3\uFEA4" },   // hah
			{ '\u062E', "\uFEA5\uFEA6\uFEA7\uFEA8" },   // khah
			{ '\u062F', "\uFEA9\uFEAA" },               // dal
			{ '\u0630', "\uFEAB\uFEAC" },               // thal
			{ '\u0631', "\uFEAD\uFEAE" },               // reh
			{ '\u0632', "\uFEAF\uFEB0" },               // zain
			{ '\u0633', "\uFEB1\uFEB2\uFEB3\uFEB4" },   // seen
			{ '\u0634', "\uFEB5\uFEB6\uFEB7\uFEB8" },   // sheen
			{ '\u0635', "\uFEB9\uFEBA\uFEBB\uFEBC" },   // sad
			{ '\u0636', "\uFEBD\uFEBE\uFEBF\uFEC0" },   // dad
			{ '\u0637', "\uFEC1\uFEC2\uFEC3\uFEC4" },   // tah
			{ '\u0638', "\uFEC5\uFEC6\uFEC7\uFEC8" },   // zah
			{ '\u0639', "\uFEC9\uFECA\uFECB\uFECC" },   // ain
			{ '\u063A', "\uFECD\uFECE\uFECF\uFED0" },   // ghain
			{ '\u0640', "\u0640\u0640\u0640\u0640" },   // tatweel
			{ '\u0641', "\uFED1\uFED2\uFED3\uFED4" },   // feh
			{ '\u0642', "\uFED5\uFED6\uFED7\uFED8" },   // qaf
			{ '\u0643', "\uFED9\uFEDA\uFEDB\uFEDC" },   // kaf
			{ '\u0644', "\uFEDD\uFEDE\uFEDF\uFEE0" },   // lam
			{ '\u0645', "\uFEE1\uFEE2\uFEE3\uFEE4" },   // meem
			{ '\u0646', "\uFEE5\uFEE6\uFEE7\uFEE8" },   // noon
			{ '\u0647', "\uFEE9\uFEEA\uFEEB\uFEEC" },   // heh
			{ '\u0648', "\uFEED\uFEEE" },               // waw
			{ '\u0649', "\uFEEF\uFEF0" },               // alef maksura (word-final)
			{ '\u064A', "\uFEF1\uFEF2\uFEF3\uFEF4" },   // yeh
			{ '\u067E', "\uFB56\uFB57\uFB58\uFB59" },   // peh
			{ '\u0686', "\uFB7A\uFB7B\uFB7C\uFB7D" },   // tcheh
			{ '\u0698', "\uFB8A\uFB8B" },               // jeh
			{ '\u06A9', "\uFB8E\uFB8F\uFB90\uFB91" },   // keheh
			{ '\u06AF', "\uFB92\uFB93\uFB94\uFB95" },   // gaf
			{ '\u06CC', "\uFBFC\uFBFD\uFBFE\uFBFF" },   // farsi yeh
		};

		// Alef after lam -> the lam-alef ligature's isolated form (its final form is the next code point).
		static readonly Dictionary<char, char> lamAlef = new Dictionary<char, char> {
			{ '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
		};

		const string mirrored = "()[]{}<>\u00AB\u00BB";

		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(str))
				return str;
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				bool cr = lines[i].EndsWith("\r");
				lines[i] = FixLine(cr ? lines[i].Substring(0, lines[i].Length - 1) : lines[i], showTashkeel, useHinduNumbers) + (cr ? "\r" : "");
			}
			return string.Join("\n", lines);
		}

		// Tashkeel and the other Arabic combining marks: they sit on the letter before them and do not break joining.
		static bool IsMark(char c)
		{
			return (c >= '\u0610' && c <= '\u061A') || (c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u06D6' && c <= '\u06ED' && c != '\u06DD' && c != '\u06DE' && c != '\u06E5' && c != '\u06E6' && c != '\u06E9');
		}

		static bool IsLigature(char c) { return c >= '\uFEF5' && c <= '\uFEFC'; }
		static bool JoinsNext(char c) { string f; return forms.TryGetValue(c, out f) && f.Length == 4; }
		static bool JoinsPrevious(char c) { string f; return IsLigature(c) || (forms.TryGetValue(c, out f) && f.Length >= 2); }
		static bool IsDigit(char c) { return (c >= '0' && c <= '9') || (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9'); }
		static bool IsArabic(char c) { return !IsDigit(c) && c != '\u060C' && (c < '\u066A' || c > '\u066C') && ((c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF')); }

		static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
		{
			// Clusters: a base character with the marks that follow it (in reading order).
			var bases = new List<char>();
			var marks = new List<string>();
			foreach (char ch in line)
			{
				char c = useHinduNumbers && ch >= '0' && ch <= '9' ? (char)('\u0660' + (ch - '0')) : ch;
				if (IsMark(c))
				{
					if (!showTashkeel) continue;
					if (bases.Count > 0) { marks[marks.Count - 1] += c; continue; }
				}
				bases.Add(c);
				marks.Add("");
			}
			// Lam followed by an alef form becomes one ligature (the lam's marks, then the alef's, follow it).
			for (int i = 0; i + 1 < bases.Count; i++)
			{
				char lig;
				if (bases[i] == '\u0644' && lamAlef.TryGetValue(bases[i + 1], out lig))
				{
					bases[i] = lig;
					marks[i] += marks[i + 1];
					bases.RemoveAt(i + 1);
					marks.RemoveAt(i + 1);
				}
			}
			// Contextual forms: joined to the previous letter and/or the next one.
			int n = bases.Count;
			var shaped = new char[n];
			for (int i = 0; i < n; i++)
			{
				char c = bases[i];
				bool prev = i > 0 && JoinsNext(bases[i - 1]) && JoinsPrevious(c);
				bool next = i + 1 < n && JoinsNext(c) && JoinsPrevious(bases[i + 1]);
				string f;
				if (IsLigature(c))
					shaped[i] = prev ? (char)(c + 1) : c;
				else if (forms.TryGetValue(c, out f))
					shaped[i] = f[f.Length == 1 ? 0 : prev ? (next ? 3 : 1) : (next ? 2 : 0)];
				else
					shaped[i] = c;
			}
			return Reorder(shaped, marks);
		}

		// Display order (a plain take on the Unicode bidirectional algorithm for one line without embeddings):
		// 'R' Arabic, 'L' other letters, 'N' numbers, ' ' neutrals; levels 0/1/2; runs reversed from the highest level down.
		static string Reorder(char[] c, List<string> marks)
		{
			int n = c.Length;
			var t = new char[n];
			for (int i = 0; i < n; i++)
				t[i] = IsArabic(c[i]) ? 'R' : IsDigit(c[i]) ? 'N' : char.IsLetter(c[i]) ? 'L' : ' ';
			int baseLevel = 0;
			for (int i = 0; i < n; i++)
				if (t[i] == 'R' || t[i] == 'L') { baseLevel = t[i] == 'R' ? 1 : 0; break; }
			// A separator between two digits, and currency/percent signs beside digits, belong to the number.
			for (int i = 1; i + 1 < n; i++)
				if (t[i] == ' ' && "+-.,:/\u060C\u066B\u066C".IndexOf(c[i]) >= 0 && t[i - 1] == 'N' && t[i + 1] == 'N') t[i] = 'N';
			for (int pass = 0; pass < 2; pass++)
				for (int i = 0; i < n; i++)
					if (t[i] == ' ' && "#$%\u00B0\u066A\u00A3\u20AC".IndexOf(c[i]) >= 0 && ((i > 0 && t[i - 1] == 'N') || (i + 1 < n && t[i + 1] == 'N'))) t[i] = 'N';
			// Numbers after left-to-right text are part of it.
			char strong = baseLevel == 1 ? 'R' : 'L';
			for (int i = 0; i < n; i++)
			{
				if (t[i] == 'R' || t[i] == 'L') strong = t[i];
				else if (t[i] == 'N' && strong == 'L') t[i] = 'L';
			}
			// Neutrals take the direction of the text on both sides when it agrees (numbers count as right-to-left), else the line's.
			for (int i = 0; i < n; i++)
			{
				if (t[i] != ' ') continue;
				int j = i;
				while (j < n && t[j] == ' ') j++;
				char before = i > 0 ? (t[i - 1] == 'L' ? 'L' : 'R') : (baseLevel == 1 ? 'R' : 'L');
				char after = j < n ? (t[j] == 'L' ? 'L' : 'R') : (baseLevel == 1 ? 'R' : 'L');
				char dir = before == after ? before : (baseLevel == 1 ? 'R' : 'L');
				for (int k = i; k < j; k++) t[k] = dir == 'R' ? 'r' : 'l';
				i = j - 1;
			}
			var level = new int[n];
			for (int i = 0; i < n; i++)
			{
				bool rtl = t[i] == 'R' || t[i] == 'r';
				level[i] = baseLevel == 0 ? (rtl ? 1 : t[i] == 'N' ? 2 : 0) : (rtl ? 1 : 2);
			}
			var order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			for (int lev = 2; lev >= 1; lev--)
				for (int i = 0; i < n; i++)
				{
					if (level[order[i]] < lev) continue;
					int j = i;
					while (j < n && level[order[j]] >= lev) j++;
					System.Array.Reverse(order, i, j - i);
					i = j - 1;
				}
			var sb = new StringBuilder(n * 2);
			foreach (int i in order)
			{
				int m = mirrored.IndexOf(c[i]);
				sb.Append(m >= 0 && level[i] % 2 == 1 ? mirrored[m ^ 1] : c[i]).Append(marks[i]);
			}
			return sb.ToString();
		}
	}
}
