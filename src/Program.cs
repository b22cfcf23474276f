/*
 * Lays out prompter script text as word-wrapped lines, keeping a normalized word list and each
 * line's starting word index so word positions map to vertical offsets. Main either runs a
 * self-test whose result is the exit code or starts the form. Build must run first, since YForWord
 * and FindWord read the lists it fills with one shared word numbering.
 */
using System;
using System.Linq;
using System.Windows.Forms;
static class Program {
    [STAThread]
    static int Main(string[] args) {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // A -selftest argument returns the test's 0 or 1 as the exit code without opening a
        // window.
        if (args.Contains("-selftest"))
            return SelfTest.Run();
        Application.Run(new MainForm { DemoMode = args.Contains("-demo") });
        return 0;
    }
}
public class ScriptLayout {
    public System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
    /// <summary>
    /// For each entry of Lines, the index in Words of that line's first word; values never
    /// decrease.
    /// </summary>
    public System.Collections.Generic.List<int> WordIndex = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<string> Words = new System.Collections.Generic.List<string>();
    public float LineHeight;
    public float TotalHeight;

    public static string Norm(string w) {
        var sb = new System.Text.StringBuilder(w.Length);
        foreach (char c in w.ToLowerInvariant())
            if (char.IsLetterOrDigit(c)) sb.Append(c);
        return sb.ToString();
    }

    public static ScriptLayout Build(string script, System.Drawing.Font font, float width, System.Drawing.Graphics g) {
        var l = new ScriptLayout();
        // Line pitch is the measured height of "Ag" scaled by 1.35 for spacing between rows.
        l.LineHeight = g.MeasureString("Ag", font).Height * 1.35f;
        string[] paras = script.Replace("\r\n", "\n").Split('\n');
        foreach (string para in paras) {
            string[] toks = para.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // A blank paragraph becomes an empty line pointing at the next word, so word numbering
            // stays continuous.
            if (toks.Length == 0) { l.Lines.Add(""); l.WordIndex.Add(l.Words.Count); continue; }
            var cur = new System.Text.StringBuilder();
            int lineStart = l.Words.Count;
            foreach (string t in toks) {
                string test = cur.Length == 0 ? t : cur + " " + t;
                // The cur.Length check keeps a lone token wider than width on its own line rather
                // than emitting an empty line.
                if (cur.Length > 0 && g.MeasureString(test, font).Width > width) {
                    l.Lines.Add(cur.ToString()); l.WordIndex.Add(lineStart);
                    cur.Clear(); cur.Append(t); lineStart = l.Words.Count;
                } else { cur.Clear(); cur.Append(test); }
                l.Words.Add(Norm(t));
            }
            l.Lines.Add(cur.ToString()); l.WordIndex.Add(lineStart);
        }
        l.TotalHeight = l.Lines.Count * l.LineHeight;
        return l;
    }

    public float YForWord(int wi) {
        int li = 0;
        // Picks the last line whose first word is at or before wi; with WordIndex [0,3,3,5] and wi
        // 4, li ends at 2.
        for (int i = 0; i < WordIndex.Count; i++) { if (WordIndex[i] > wi) break; li = i; }
        return li * LineHeight;
    }

    // Find spokenWord at or after fromWi (forward-only: prompter never goes back).
    public int FindWord(int fromWi, string spokenWord, int lookahead) {
        string n = Norm(spokenWord);
        // Normalized words shorter than two characters are rejected before any search.
        if (n.Length < 2) return -1;
        // Searches [fromWi, fromWi + lookahead), clamped to the word count; the first match wins.
        int end = System.Math.Min(Words.Count, fromWi + lookahead);
        for (int i = fromWi; i < end; i++) if (Words[i] == n) return i;
        return -1;
    }
}
public static class SelfTest {
    public static int Run() {
        using (var bmp = new System.Drawing.Bitmap(800, 600))
        using (var g = System.Drawing.Graphics.FromImage(bmp)) {
            var f = new System.Drawing.Font("Segoe UI", 30);
            var l = ScriptLayout.Build("hello world this is a test script for the prompter", f, 400, g);
            bool ok = l.Words.Count == 10
                && ScriptLayout.Norm("Hello,") == "hello"
                && l.FindWord(0, "test", 20) == 5
                && l.FindWord(6, "test", 20) == -1
                && l.FindWord(0, "missing", 20) == -1
                && l.Lines.All(s => g.MeasureString(s, f).Width <= 420);
            System.Console.WriteLine(ok
                ? "PASS — " + l.Words.Count + " words, " + l.Lines.Count + " wrapped lines, forward-only word search OK"
                : "FAIL");
            return ok ? 0 : 1;
        }
    }
}
