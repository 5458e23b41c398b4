/*
 * A named, categorized boolean grid with a text form. The text form is a "name|category" header
 * line followed by rows of '#' (filled) and '.' (empty), with blank lines between pictures. ToText
 * writes one picture. ParseLines reads many, also accepting '1' and '0', and records the source
 * path on each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal class Picture {
    public string Name;
    public string Category;
    public string File;      // אם זה מגיע מקובץ
    public bool[,] Grid;

    public int H { get { return Grid.GetLength(0); } }
    public int W { get { return Grid.GetLength(1); } }
    /// <summary>
    /// Difficulty from the longer side: up to 10 gives 0, up to 15 gives 1, up to 20 gives 2, and
    /// anything larger gives 3. Example: a 15×20 picture has m=20, so level 2.
    /// </summary>
    public int Level { get { int m = Math.Max(W, H); return m <= 10 ? 0 : m <= 15 ? 1 : m <= 20 ? 2 : 3; } }
    public string Label { get { return Name + " — " + W + " על " + H; } }

    public static Picture FromRows(string name, string cat, params string[] rows) {
        int h = rows.Length;
        // Rows may differ in length: the width is the longest row, and shorter rows stay white
        // past their end.
        int w = rows.Max(r => r.Length);
        var g = new bool[h, w];
        for (int r = 0; r < h; r++)
            for (int c = 0; c < rows[r].Length; c++)
                g[r, c] = rows[r][c] == '#';
        return new Picture { Name = name, Category = cat, Grid = g };
    }

    public string ToText() {
        // The output ends after the last row with no blank line, so joined pictures need a blank
        // line added between them.
        var sb = new StringBuilder(Name + "|" + Category + "\r\n");
        for (int r = 0; r < H; r++) {
            for (int c = 0; c < W; c++) sb.Append(Grid[r, c] ? '#' : '.');
            sb.Append("\r\n");
        }
        return sb.ToString();
    }

    public static List<Picture> ParseFile(string path) {
        return ParseLines(System.IO.File.ReadAllLines(path, Encoding.UTF8), path);
    }

    /// כמה ציורים בקובץ אחד, מופרדים בשורה ריקה,
    /// בכל פעם שורת שם|קטגוריה ואז שורות משבצות.
    public static List<Picture> ParseLines(IEnumerable<string> lines, string path) {
        var result = new List<Picture>();
        string name = null, cat = "שלי";
        var rows = new List<string>();

        // Adds a picture only when a header and at least one cell row were read. Resetting name
        // makes the next non-blank line a header.
        Action flush = () => {
            if (name != null && rows.Count > 0) {
                var p = FromRows(name, cat, rows.ToArray());
                p.File = path;
                result.Add(p);
            }
            name = null; rows.Clear();
        };
        foreach (string raw in lines) {
            // Strips a byte-order mark, spaces, tabs and stray carriage returns, so
            // whitespace-only lines count as separators.
            string s = raw.Trim('\uFEFF', ' ', '\t', '\r');
            if (s.Length == 0) { flush(); continue; }
            // The first non-blank line of each block is always taken as the header, even if it
            // looks like a cell row.
            if (name == null) {
                var parts = s.Split('|');
                name = parts[0].Trim();
                cat = parts.Length > 1 && parts[1].Trim().Length > 0 ? parts[1].Trim() : "שלי";
                continue;
            }
            // שורת משבצות: רק #, ., '1' או '0'. על שאר השורות מדלגים
            if (s.All(ch => ch == '#' || ch == '.' || ch == '1' || ch == '0')) {
                rows.Add(s.Replace('1', '#').Replace('0', '.'));
            }
        }
        // Handles a final picture that has no blank line after it.
        flush();

        return result;
    }
}
