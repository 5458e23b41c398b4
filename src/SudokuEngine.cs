/*
 * Generates and solves 9x9 sudoku puzzles held as 81-entry row-major arrays with 0 for empty.
 * Count is a backtracking search that fills the empty cell with the fewest legal digits first and
 * stops once a solution limit is reached; with limit 1 it leaves the grid filled with the solution
 * it found. Generate uses it with shuffled digits to build a random full grid, then removes clues
 * one at a time, keeping each removal only while the solution stays unique.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// מנוע סודוקו: יצירת לוח וספירת פתרונות בבקטרקינג.
/// המערך: 9x9 בסדר שורות, ערך 0 = ריקה.
/// </summary>
public static class SudokuEngine
{
    /// <summary>
    /// One shared generator, used for digit order in Count and for removal order in Generate.
    /// </summary>
    static Random rnd = new Random();

    static bool Ok(int[] g, int i, int v)
    {
        // br and bc are the top-left corner of the cell's 3x3 box, so one loop over t checks row,
        // column and box together. Example: i=40 gives r=4, c=4 and the box starting at row 3,
        // column 3.
        int r = i / 9, c = i % 9, br = r / 3 * 3, bc = c / 3 * 3;
        for (int t = 0; t < 9; t++)
        {
            if (g[r * 9 + t] == v || g[t * 9 + c] == v) { return false; }
            if (g[(br + t / 3) * 9 + bc + t % 3] == v) { return false; }
        }
        return true;
    }

    /// <summary>מספר הפתרונות, נעצר בתקרה.</summary>
    static int Count(int[] g, int limit, bool shuffle)
    {
        int best = -1, bestN = 10;
        for (int i = 0; i < 81; i++)
        {
            if (g[i] != 0) { continue; }
            int n = 0;
            for (int v = 1; v <= 9; v++) { if (Ok(g, i, v)) { n++; } }
            // A cell with no legal digit ends this branch at once with zero solutions.
            if (n < bestN) { bestN = n; best = i; if (n == 0) { return 0; } }
        }
        // No empty cell left means the grid is complete, which counts as one solution.
        if (best < 0) { return 1; }
        var vals = new List<int>();
        for (int v = 1; v <= 9; v++) { vals.Add(v); }
        if (shuffle)
        {
            for (int i = 8; i > 0; i--) { int j = rnd.Next(i + 1); int t = vals[i]; vals[i] = vals[j]; vals[j] = t; }
        }
        int total = 0;
        foreach (int v in vals)
        {
            if (Ok(g, best, v))
            {
                g[best] = v;
                // The recursive call only has to find the solutions still missing, limit-total.
                total += Count(g, limit - total, shuffle);
                // Returning here skips the reset below, so the grid keeps the digits that reached
                // the limit; otherwise each level clears its own cell and the grid is restored.
                if (total >= limit) { return total; }
                g[best] = 0;
            }
        }
        return total;
    }

    /// <summary>האם הלוח עומד בכללים (אין מספר שחוזר פעמיים).</summary>
    public static bool Valid(int[] g)
    {
        for (int i = 0; i < 81; i++)
        {
            if (g[i] == 0) { continue; }
            int v = g[i];
            // The cell is emptied while it is checked so it does not clash with itself, then
            // restored; the caller's array is briefly modified.
            g[i] = 0;
            bool ok = Ok(g, i, v);
            g[i] = v;
            if (!ok) { return false; }
        }
        return true;
    }

    /// <summary>מחזיר פתרון, או null אם הלוח שגוי או שאין לו פתרון.</summary>
    public static int[] Solve(int[] p)
    {
        if (!Valid(p)) { return null; }
        var g = (int[])p.Clone();
        return Count(g, 1, false) == 1 ? g : null;
    }

    public static int SolutionCount(int[] p, int limit) { return Count((int[])p.Clone(), limit, false); }

    /// <summary>יוצר לוח: מערך הניתנים + הפתרון.</summary>
    public static int[] Generate(int level, out int[] solution)
    {
        // Target clue counts, indexed by level 0 to 3.
        int[] want = { 40, 32, 27, 24 };
        int[] best = null, bestSol = null;
        int bestLen = 99;
        // Up to 30 attempts, stopping early once one reaches the target; the attempt with the
        // fewest clues is kept.
        for (int attempt = 0; attempt < 30 && bestLen > want[level]; attempt++)
        {
            var sol = new int[81];
            Count(sol, 1, true);
            var g = (int[])sol.Clone();
            var order = new List<int>();
            for (int i = 0; i < 81; i++) { order.Add(i); }
            for (int i = 80; i > 0; i--) { int j = rnd.Next(i + 1); int t = order[i]; order[i] = order[j]; order[j] = t; }
            int given = 81;
            foreach (int i in order)
            {
                if (given <= want[level]) { break; }
                if (g[i] == 0) { continue; }
                int v = g[i];
                g[i] = 0;
                // SolutionCount works on a copy and stops at 2, which is enough to tell a unique
                // solution from an ambiguous one.
                if (SolutionCount(g, 2) == 1) { given--; } else { g[i] = v; }
            }
            if (given < bestLen) { bestLen = given; best = g; bestSol = sol; }
        }
        solution = bestSol;
        return best;
    }
}
