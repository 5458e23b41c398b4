/*
 * Builds a square Hebrew word-search grid from a word list. Generate cleans and deduplicates the
 * words and picks a grid size. It then repeatedly lays the words, longest first, with Place and
 * fills the other cells with Fill, discarding any try that leaves words out (before the last try)
 * or cannot be filled. Fill uses Extra, which uses Find to look for a word read anywhere other
 * than where it was placed, and changes filler letters until no such reading remains. An empty
 * cell holds the char 0 throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>מנוע תרגיל תפזורת מילים</summary>
internal static class WordSearchEngine
{
    /// <summary>
    /// The 22 regular letters without final forms; they seed the first-fill pool and supply every
    /// later replacement letter.
    /// </summary>
    const string Letters = "אבגדהוזחטיכלמנסעפצקרשת";

    /// <summary>שמות רמות הקושי</summary>
    public static readonly string[] Levels =
    {
        "קל: ימין לשמאל ומלמעלה למטה",
        "בינוני: גם באלכסון",
        "קשה: גם הפוך"
    };
    /// <summary>
    /// The order matters because Dirs takes a prefix: the first two (right to left, downward) serve
    /// level 0, the first four add the two downward diagonals for level 1, and all eight, including
    /// the reversed ones, serve any other level.
    /// </summary>
    static readonly (int r, int c)[] All8 =
    {
        (0,-1),(1,0),(1,-1),(1,1),
        (0,1),(-1,0),(-1,1),(-1,-1)
    };
    /// <summary>אות סופית והאות הרגילה שלה</summary>
    static readonly Dictionary<char, char> Finals =
        new Dictionary<char, char>
            { { 'ך', 'כ' }, { 'ם', 'מ' }, { 'ן', 'נ' },
              { 'ף', 'פ' }, { 'ץ', 'צ' } };

    static (int, int)[] Dirs(int level)
    {
        return (level == 0 ? All8.Take(2) :
                level == 1 ? All8.Take(4) : All8).ToArray();
    }

    /// <summary>ניקוי: להסיר ניקוד וטעמים כדי שמילה עם ניקוד
    /// תימצא גם במקרא שבלעדיו. משאירה רק אותיות</summary>
    public static string Clean(string w)
    {
        var sb = new StringBuilder();
        // Marks in U+0591–U+05C7 are dropped, and spaces and punctuation go because only letters
        // are kept; final letters stay as they are, so "פך שמן" becomes "פךשמן".
        var t = w.Normalize(NormalizationForm.FormC);
        for (int i = 0; i < t.Length; i++)
        {
            char c = t[i];
            if (c >= '\u0591' && c <= '\u05C7')
                continue;
            if (char.IsLetter(c))
                sb.Append(char.ToUpperInvariant(c));
        }
        return sb.ToString();
    }

    /// <summary>פיצול טקסט לרשימת מילים: שורה,
    /// פסיק, נקודה-פסיק</summary>
    public static List<string> ParseWords(string text)
    {
        // Empty pieces between adjacent separators are removed, so a CRLF line end or "a,,b"
        // yields no blank entries.
        return text.Split(new[]
            { '\r', '\n', ',', '،', ';' },
            StringSplitOptions.RemoveEmptyEntries)
            .Select(s => s.Trim())
            .Where(s => s.Length > 0).ToList();
    }

    public class Placed
    {
        public string Word;
        /// <summary>איך המילה תוצג בעותק המוכן להדפסה
        /// (עם ניקוד וטעמים אם נכתבו)</summary>
        public string Shown;
        public int R, C, DR, DC;
        public IEnumerable<(int r, int c)> Cells()
        {
            for (int i = 0; i < Word.Length; i++)
                yield return (R + DR * i, C + DC * i);
        }
    }

    public class Result
    {
        /// <summary>האות בכל תא. null אם לא נבנה לוח</summary>
        public char[,] Grid;
        public int Size;
        public List<Placed> Placed = new List<Placed>();
        public List<string> NotPlaced = new List<string>();
        public List<string> Notes = new List<string>();
    }

    /// <summary>בניית לוח: הצבת המילים ומילוי התאים הריקים</summary>
    public static Result Generate(List<string> words, int size,
        int level, Random rnd = null)
    {
        rnd = rnd ?? new Random();
        var result = new Result();

        // ניקוי וביטול כפילויות
        var clean = new List<(string c, string disp)>();
        var seen = new HashSet<string>();
        foreach (var w in words)
        {
            // Duplicates are judged on the cleaned form, so one word written with and without
            // vowel points counts once and keeps its first spelling for display.
            var c = Clean(w);
            if (c.Length < 2)
            {
                if (w.Trim().Length > 0)
                    result.Notes.Add("\"" + w + "\" קצרה מדי ולא נכנסה.");
                continue;
            }
            if (!seen.Add(c))
            {
                result.Notes.Add("\"" + w + "\" כתובה פעמיים ברשימה, נכנסה פעם אחת.");
                continue;
            }
            clean.Add((c, w.Trim()));
        }
        if (clean.Count == 0)
        {
            result.Notes.Add("אין מילים.");
            return result;
        }

        // אזהרה: מילה אחת בתוך מילה אחרת
        foreach (var part in clean)
            foreach (var whole in clean)
                if (part.c != whole.c)
                {
                    // Containment is checked on cleaned forms; level 2 also tests the reversed
                    // form, matching the reversed directions that level allows.
                    if (whole.c.Contains(part.c) ||
                        (level == 2 && Rev(whole.c).Contains(part.c)))
                        result.Notes.Add("\"" + part.disp + "\" נמצאת בתוך \"" +
                            whole.disp +
                            "\". בלוח היא מופיעה פעם אחת לבד, ועוד פעם בתוך \"" +
                            whole.disp + "\".");
                }

        bool auto = size <= 0;
        int total = clean.Sum(x => x.c.Length);
        int longest = clean.Max(x => x.c.Length);
        // Auto size is the largest of 8, the longest word and ceil(sqrt(2 × total letters)); for
        // 40 letters with a longest word of 6, sqrt(80) ≈ 8.94 gives 9. Any size is then clamped
        // to 5..30.
        if (auto)
            size = Math.Max(Math.Max(8, longest),
                (int)Math.Ceiling(
                    Math.Sqrt(total * 2.0)));
        size = Math.Min(Math.Max(size, 5), 30);
        var dirs = Dirs(level);
        var order = clean.OrderByDescending(x => x.c.Length).ToList();
        int ceiling = 30;

        for (int tries = 0; tries < 400; tries++)
        {
            // In auto mode the grid grows by one cell every 40 tries, up to 30, so a crowded list
            // gets more room before the tries run out.
            if (auto && tries > 0 && tries % 40 == 0 && size < ceiling)
                size++;
            var g = new char[size, size];
            var placed = new List<Placed>();
            var notPlaced = new List<string>();
            foreach (var wd in order)
            {
                var pl = Place(g, wd.c, dirs, rnd, placed.Count > 0);
                if (pl == null) notPlaced.Add(wd.disp);
                else
                {
                    pl.Shown = wd.disp;
                    placed.Add(pl);
                }
            }
            // Only the last try keeps a grid with words left out; earlier tries with missing words
            // start over.
            if (notPlaced.Count > 0 && tries < 399)
                continue;
            if (Fill(g, placed, rnd))
            {
                result.Grid = g;
                result.NotPlaced = notPlaced;
                result.Size = size;
                // Placed is rebuilt in the cleaned input order rather than the longest-first
                // placement order; matching by Word is unambiguous because duplicates were
                // removed.
                result.Placed = clean.Select(x => placed.FirstOrDefault(p => p.Word == x.c))
                                     .Where(p => p != null).ToList();
                return result;
            }
        }
        // Reached only when no try could be filled, so Grid stays null.
        result.Notes.Add("לא הצלחתי לבנות לוח. נסה לוח גדול יותר או פחות מילים.");
        return result;
    }

    static string Rev(string s)
    {
        var a = s.ToCharArray();
        Array.Reverse(a);
        return new string(a);
    }

    /// <summary>הצבת מילה אחת. מחזירה null אם אין מקום.
    /// מהמילה השנייה ואילך מעדיפה מקום שחוצה אותיות
    /// שכבר בלוח</summary>
    static Placed Place(char[,] g, string w, (int r, int c)[] dirs,
        Random rnd, bool preferCross)
    {
        int n = g.GetLength(0);
        Placed best = null;
        int bestScore = -1;
        // Each of 300 samples picks a random direction and start; a sample fails if its end leaves
        // the grid or it meets a different letter.
        for (int tries = 0; tries < 300; tries++)
        {
            var (dr, dc) = dirs[rnd.Next(dirs.Length)];
            int r0 = rnd.Next(n), c0 = rnd.Next(n);
            int rEnd = r0 + dr * (w.Length - 1);
            int cEnd = c0 + dc * (w.Length - 1);
            if (rEnd < 0 || rEnd >= n ||
                cEnd < 0 || cEnd >= n)
                continue;
            int cross = 0;
            bool ok = true;
            for (int i = 0; i < w.Length && ok; i++)
            {
                var cur = g[r0 + dr * i, c0 + dc * i];
                if (cur == 0)
                    continue;
                if (cur == w[i])
                    cross++;
                else
                    ok = false;
            }
            if (!ok || cross == w.Length)
                // אל תכפיל מילה על עצמה
                continue;
            // The random part is below 10, so more crossings always win and ties go at random: 2
            // crossings score 20–29, 1 crossing at most 19.
            int score = cross * 10 + rnd.Next(10);
            if (score > bestScore)
            {
                bestScore = score;
                best = new Placed
                {
                    Word = w,
                    R = r0,
                    C = c0,
                    DR = dr,
                    DC = dc
                };
            }
            // The first word cannot cross anything, so the first valid sample is taken.
            if (!preferCross && best != null)
                break;
        }
        // The grid is written only for the chosen path, so rejected samples leave it unchanged.
        if (best != null)
            for (int i = 0; i < w.Length; i++)
                g[best.R + best.DR * i, best.C + best.DC * i] = w[i];
        return best;
    }

    /// <summary>מילוי התאים הריקים באותיות אקראיות, ואחר כך
    /// החלפת אותיות מילוי כל עוד מילה מופיעה בלוח במקום נוסף.
    /// מחזירה false אם לא הצליחה</summary>
    static bool Fill(char[,] g, List<Placed> placed, Random rnd)
    {
        int n = g.GetLength(0);
        // Marks the cells that got filler letters; only these are changed later, so placed words
        // are never overwritten.
        var free = new bool[n, n];
        var pool = new StringBuilder(Letters);
        foreach (var pl in placed)
            pool.Append(pl.Word);          // גם אותיות המילים, כדי שהמילוי ידמה להן
        string pools = pool.ToString();

        // מילוי ראשון
        for (int r = 0; r < n; r++)
            for (int c = 0; c < n; c++)
                if (g[r, c] == 0)
                {
                    free[r, c] = true;
                    g[r, c] = Pick(pools, rnd);
                }

        // Each round changes one filler cell inside an unwanted reading and then rescans from
        // scratch, since the new letter can create another reading elsewhere.
        for (int safety = 0; safety < 3000; safety++)
        {
            var list = Extra(g, placed);
            if (list == null)
                return true;               // אין מופעים נוספים
            var fr = list.Where(x => free[x.r, x.c]).ToList();
            // On false, Generate drops this grid and moves to its next try.
            if (fr.Count == 0)
                return false;              // אין אות מילוי להחליף
            var (row, col) = fr[rnd.Next(fr.Count)];
            g[row, col] = Letters[rnd.Next(Letters.Length)];
        }
        return false;
    }

    static char Pick(string pool, Random rnd)
    {
        var ch = pool[rnd.Next(pool.Length)];
        // אות סופית נשארת סופית רק ב-1/3 מהפעמים, כדי שלא יהיו יותר מדי סופיות
        return Finals.TryGetValue(ch, out var f) && rnd.Next(3) != 0 ? f : ch;
    }

    /// <summary>סריקת הלוח: מחזירה את התאים של מופע נוסף
    /// של אחת המילים, או null אם אין</summary>
    public static List<(int r, int c)> Extra(char[,] g, List<Placed> placed)
    {
        // Cell sets of each placed word, indexed like placed, so a found reading can be tested
        // against each longer word's path.
        var occByWord = placed.Select(p =>
            new HashSet<(int, int)>(p.Cells())).ToList();
        foreach (var pl in placed)
        {
            var mine = new HashSet<(int, int)>(pl.Cells());
            var found = Find(g, pl.Word);
            foreach (var occ in found)
            {
                // The word's own placement is not an extra reading; a palindrome read backwards
                // covers the same cells, and Find returns it once, so it is skipped too.
                if (occ.SetEquals(mine))
                    continue;
                // אם המקום הזה הוא חלק ממקום של מילה ארוכה יותר,
                // זה לא מופע נוסף - דלג.
                bool nested = false;
                for (int i = 0; i < placed.Count; i++)
                    if (!ReferenceEquals(placed[i], pl)
                        && placed[i].Word.Length > pl.Word.Length
                        && occ.IsSubsetOf(occByWord[i]))
                    { nested = true; break; }
                if (!nested)
                    return occ.ToList();
            }
        }
        return null;
    }

    /// <summary>כל המקומות שבהם w נמצאת בלוח בכל הכיוונים.
    /// כל מקום מוחזר כקבוצת תאים</summary>
    public static List<HashSet<(int r, int c)>> Find(char[,] g, string w)
    {
        // All eight directions are searched whatever the level, so a word readable backwards
        // counts as an extra reading even at level 0.
        int n = g.GetLength(0);
        var res = new List<HashSet<(int, int)>>();
        for (int r0 = 0; r0 < n; r0++)
            for (int c0 = 0; c0 < n; c0++)
            {
                // Tests the first letter before trying any direction; w needs at least one letter,
                // and Generate passes only words of two or more.
                if (g[r0, c0] != w[0]) continue;
                foreach (var (dr, dc) in All8)
                {
                    int rEnd = r0 + dr * (w.Length - 1);
                    int cEnd = c0 + dc * (w.Length - 1);
                    if (rEnd < 0 || rEnd >= n ||
                        cEnd < 0 || cEnd >= n)
                        continue;
                    bool ok = true;
                    for (int i = 1; i < w.Length && ok; i++)
                        if (g[r0 + dr * i, c0 + dc * i] != w[i])
                            ok = false;
                    if (!ok) continue;
                    var set = new HashSet<(int, int)>();
                    for (int i = 0; i < w.Length; i++)
                        set.Add((r0 + dr * i, c0 + dc * i));
                    // A reading and its reverse over the same cells, as with a palindrome, are
                    // kept as one entry.
                    if (!res.Any(x => x.SetEquals(set)))
                        res.Add(set);
                }
            }
        return res;
    }
}
