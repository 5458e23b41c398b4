/*
 * Nonogram logic that never guesses. Clue and Clues turn filled cells into run lengths. Solve
 * repeatedly passes each row and then each column through Line, using cells of 1 (black), 0
 * (white) and -1 (unknown). Line keeps every cell that is black in all valid placements of a
 * line's clue, or white in all of them. Generate, Givens and Stuck are built on Solve. Generate
 * keeps random grids that Solve fully determines, Givens greedily reveals cells until Solve
 * succeeds, and Stuck reports what Solve leaves open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// לוגי ניונוגרמס. פתירה לוגית בלבד, בלי לנחש:
/// עבור כל שורה ועמודה בודקים אם רצף הרמזים עדיין אפשרי,
/// ומה המשבצות שנקבעות בכל דרך אפשרית. מכל תוך חוזרים
/// על זה עד שנפתר או שנתקעים.
internal static class NonoEngine {
    public static int[] Sizes = { 5, 10, 15, 20 };

    /// רמזים: ספירת רצפים של שחור.
    public static List<int> Clue(bool[] line) {
        // For example, [T,T,F,T] gives [2,1], and an all-white line gives an empty list.
        var res = new List<int>();
        int c = 0;
        foreach (var v in line) {
            if (v) c++;
            else if (c > 0) { res.Add(c); c = 0; }
        }
        if (c > 0) res.Add(c);
        return res;
    }

    public static void Clues(bool[,] g, out List<int>[] rows, out List<int>[] cols) {
        int h = g.GetLength(0), w = g.GetLength(1);
        rows = new List<int>[h];
        cols = new List<int>[w];
        for (int r = 0; r < h; r++) {
            var line = new bool[w];
            for (int c = 0; c < w; c++) line[c] = g[r, c];
            rows[r] = Clue(line);
        }
        for (int c = 0; c < w; c++) {
            var line = new bool[h];
            for (int r = 0; r < h; r++) line[r] = g[r, c];
            cols[c] = Clue(line);
        }
    }

    /// פתרון לוגי. מחזיר את המשבצות שנפתרו:
    /// 1 שחור, 0 לבן, -1 עדיין לא נפתר לוגית.
    /// null אם יש סתירה.
    public static int[,] Solve(List<int>[] rows, List<int>[] cols, int[,] init = null) {
        int h = rows.Length, w = cols.Length;
        // A fresh array is filled from init, so the caller's init is not modified; init values
        // must be -1, 0 or 1.
        var g = new int[h, w];
        for (int r = 0; r < h; r++)
            for (int c = 0; c < w; c++)
                g[r, c] = init == null ? -1 : init[r, c];

        // Line only turns unknown cells into known ones, so each pass either resolves at least one
        // cell or ends the loop. That bounds the loop by h*w passes.
        bool changed = true;
        while (changed) {
            changed = false;
            for (int r = 0; r < h; r++) {
                var line = new int[w];
                for (int c = 0; c < w; c++) line[c] = g[r, c];
                // A row or column with no valid placement aborts the whole solve at once.
                if (!Line(line, rows[r])) return null;
                for (int c = 0; c < w; c++)
                    if (line[c] != g[r, c]) { g[r, c] = line[c]; changed = true; }
            }
            for (int c = 0; c < w; c++) {
                var line = new int[h];
                for (int r = 0; r < h; r++) line[r] = g[r, c];
                if (!Line(line, cols[c])) return null;
                for (int r = 0; r < h; r++)
                    if (line[r] != g[r, c]) { g[r, c] = line[r]; changed = true; }
            }
        }
        return g;
    }

    /// שורה אחת. a: 1 שחור, 0 לבן, -1 לא ידוע. מכריעה מה אפשר
    /// לשים בכל משבצת, וכופה על מה ששריד לא נוכל להגיע בלעדיו.
    static bool Line(int[] a, List<int> clue) {
        int n = a.Length, k = clue.Count;
        // memo: 0 לא ניסינו, -1 לא מתאפשר מכאן, 1 אפשר
        var memo = new sbyte[n + 2, k + 1];
        Func<int, int, bool> f = null;
        // f(i, j) tells whether cells i..n-1 can hold clues j..k-1. Either cell i is white
        // (allowed unless known black) and the rest follows from i+1, or clue j starts at i and
        // the next clue starts after one separator cell.
        f = (i, j) => {
            if (i >= n) return j == k;
            if (memo[i, j] != 0) return memo[i, j] > 0;
            bool ok = false;
            if (a[i] != 1 && f(i + 1, j)) ok = true;
            if (!ok && j < k && Fits(a, i, clue[j]) && f(Math.Min(n, i + clue[j] + 1), j + 1)) ok = true;
            memo[i, j] = (sbyte)(ok ? 1 : -1);
            return ok;
        };
        // No placement at all means the known cells contradict the clue.
        if (!f(0, 0)) return false;

        var hasBlack = new bool[n];
        var hasWhite = new bool[n];
        var seen = new bool[n + 2, k + 1];
        // The walk visits only states that are reachable from (0, 0) and whose remainder f
        // confirms, so marks come only from complete valid placements. Example: n=5, clue [3], all
        // unknown: blocks can start at 0, 1 or 2. Cell 2 is covered by every block and never
        // white, so it is forced to 1.
        var stack = new Stack<(int i, int j)>();
        stack.Push((0, 0));
        while (stack.Count > 0) {
            var (i, j) = stack.Pop();
            if (i >= n || seen[i, j]) continue;
            seen[i, j] = true;
            if (a[i] != 1 && f(i + 1, j)) {          // המשבצת הזאת יכולה להיות ריקה
                hasWhite[i] = true;
                stack.Push((i + 1, j));
            }
            if (j < k && Fits(a, i, clue[j])) {      // כאן יכול להתחיל הרמז
                int end = i + clue[j];
                if (f(Math.Min(n, end + 1), j + 1)) {
                    for (int m = i; m < end; m++) hasBlack[m] = true;
                    // The cell right after a block is its separator, so it counts as white.
                    if (end < n) hasWhite[end] = true;
                    stack.Push((end + 1, j + 1));
                }
            }
        }
        // Cells possible both ways keep their current value. A cell no placement reached counts as
        // a contradiction.
        for (int i = 0; i < n; i++) {
            if (hasBlack[i] && !hasWhite[i]) a[i] = 1;
            else if (hasWhite[i] && !hasBlack[i]) a[i] = 0;
            else if (!hasBlack[i] && !hasWhite[i]) return false;
        }
        return true;
    }

    /// <summary>
    /// Checks a block of len cells starting at i: it must stay in bounds, contain no known white,
    /// and not be followed by a known black. The cell before i is not checked; callers only pass an
    /// i that follows a white cell or a separator.
    /// </summary>
    static bool Fits(int[] a, int i, int len) {
        if (i + len > a.Length) return false;
        for (int m = i; m < i + len; m++) if (a[m] == 0) return false;
        return i + len == a.Length || a[i + len] != 1;
    }

    static Random rnd = new Random();

    /// ציור חדש שנפתר בהיגיון בלבד. מדללים אקראית, מעגלים קצת
    /// כדי שיהיו צורות ברורות, וזורקים אם יש שורה ריקה או שיש בלבול.
    public static bool[,] Generate(int size) {
        // The loop has no attempt limit; it returns only a grid that line logic solves completely.
        // After 200 attempts, grids with empty rows are accepted too.
        for (int attempt = 0; ; attempt++) {
            var g = new bool[size, size];
            // The fill ratio ranges from 0.45 to 0.57.
            double fill = 0.45 + rnd.NextDouble() * 0.12;
            for (int r = 0; r < size; r++)
                for (int c = 0; c < size; c++)
                    g[r, c] = rnd.NextDouble() < fill;
            // One majority pass over each 3×3 neighborhood, which is smaller at edges and corners;
            // a tie keeps the cell's own value. Example: a corner has 4 cells, so 2 black is a
            // tie.
            for (int pass = 0; pass < 1; pass++) {
                var smooth = new bool[size, size];
                for (int r = 0; r < size; r++)
                    for (int c = 0; c < size; c++) {
                        int black = 0, n = 0;
                        for (int dr = -1; dr <= 1; dr++)
                            for (int dc = -1; dc <= 1; dc++) {
                                int rr = r + dr, cc = c + dc;
                                if (rr < 0 || cc < 0 || rr >= size || cc >= size) continue;
                                n++;
                                if (g[rr, cc]) black++;
                            }
                        smooth[r, c] = black * 2 > n || (black * 2 == n && g[r, c]);
                    }
                g = smooth;
            }
            // בגודל 5 קטן מדי, מאלץ לעבור לצורות שונות
            if (size == 5 && attempt % 3 == 2)
                for (int r = 0; r < size; r++)
                    for (int c = 0; c < size; c++)
                        g[r, c] = rnd.NextDouble() < 0.6;

            Clues(g, out var rows, out var cols);
            bool bad = false;
            // Only rows are checked for being empty; columns are not.
            foreach (var l in rows) if (l.Count == 0) bad = true;
            if (bad && attempt < 200) continue;

            var sol = Solve(rows, cols);
            if (sol != null) {
                bool full = true;
                foreach (var v in sol) if (v == -1) { full = false; break; }
                if (full) return g;
            }
        }
    }

    /// משבצות שחייבים לגלות מראש כדי שיהיה פתרון אחד.
    public static int[,] Givens(bool[,] g, out int count) {
        int h = g.GetLength(0), w = g.GetLength(1);
        Clues(g, out var rows, out var cols);
        var given = new int[h, w];
        for (int r = 0; r < h; r++)
            for (int c = 0; c < w; c++) given[r, c] = -1;
        count = 0;
        // The seed depends only on the size and contents, so the same picture always gets the same
        // reveals.
        var rand = new Random(h * 1000 + w * 7 + Hash(g));
        while (true) {
            var sol = Solve(rows, cols, given);
            var un = new List<(int, int)>();
            for (int r = 0; r < h; r++)
                for (int c = 0; c < w; c++)
                    if (sol[r, c] == -1) un.Add((r, c));
            if (un.Count == 0) break;

            // במקום לכל משבצת, מדגמים מעט באקראי
            var cand = un.OrderBy(p => rand.Next()).Take(48).ToList();

            var best = cand[0];
            int bestN = int.MaxValue;
            foreach (var (r, c) in cand) {
                // Each trial starts from the partially solved state rather than from the reveals
                // alone, so Solve continues from what it already knows.
                var test = (int[,])sol.Clone();
                test[r, c] = g[r, c] ? 1 : 0;
                var s2 = Solve(rows, cols, test);
                int n = 0;
                foreach (var v in s2) if (v == -1) n++;
                // מעדיפים פחות גילויים, ואם שווה אז מעדיפים שחור
                if (n < bestN || (n == bestN && g[r, c] && !g[best.Item1, best.Item2])) {
                    bestN = n; best = (r, c);
                }
                // A reveal that solves everything cannot be beaten, so sampling stops there.
                if (n == 0) break;
            }
            // The chosen cell was unknown in sol, so every round adds one new reveal and the outer
            // loop ends within h*w rounds.
            given[best.Item1, best.Item2] = g[best.Item1, best.Item2] ? 1 : 0;
            count++;
        }
        return given;
    }

    /// המשבצות שנשארות לא נפתרות, לעזרה בלי לגלות.
    /// n סופר אותן.
    public static bool[,] Stuck(bool[,] g, out int n) {
        int h = g.GetLength(0), w = g.GetLength(1);
        Clues(g, out var rows, out var cols);
        var sol = Solve(rows, cols);
        var bad = new bool[h, w];
        n = 0;
        for (int r = 0; r < h; r++)
            for (int c = 0; c < w; c++)
                if (sol[r, c] == -1) { bad[r, c] = true; n++; }
        return bad;
    }

    /// <summary>
    /// Order-dependent polynomial over the cells; the mask clears the sign bit so the result is
    /// never negative.
    /// </summary>
    static int Hash(bool[,] g) {
        int h = 17;
        foreach (var v in g) h = h * 31 + (v ? 1 : 0);
        return h & 0x7fffffff;
    }
}
