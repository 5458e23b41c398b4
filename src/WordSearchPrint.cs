/*
 * Turns generated word-search results into one printable HTML document: puzzle pages with either
 * one board per A4 page and a four-column word list below it, or two boards per page through Half,
 * followed by optional solution pages of four boards each. Boards are inline SVG from Svg, sized
 * in millimetres per cell from the page space left after the word list. Titles and words pass
 * through Esc before entering the markup, and Hint adds a line naming the directions the words
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal static class WordSearchPrint
{
    /// <summary>
    /// Choices offered to the page; Html treats any value other than 2 as 1.
    /// </summary>
    public static readonly int[] PerPageOptions = { 1, 2 };

    // A4 is 210 x 297mm, without padding 180 x 237. A half keeps its word list to the right of the
    // board.
    private const double HalfH = 123.85;
    /// <summary>
    /// Millimetres allowed per word-list row in a half, used to find how many words fit in one
    /// column.
    /// </summary>
    private const double RowH = 6.8;

    public static string Html(List<WordSearchEngine.Result> items, string title, bool withSolutions,
                              bool showList = true, List<string> titles = null, int perPage = 1)
    {
        if (perPage != 2) perPage = 1;

        const string extra =
            ".cap{font-size:15pt;font-weight:700;color:#17263F;text-align:center;margin:1mm 0 3mm}" +
            ".wrap{display:flex;justify-content:center}svg{display:block}" +
            ".words{display:grid;grid-template-columns:repeat(4,1fr);gap:1.5mm 4mm;margin:5mm 4mm 0;font-size:12.5pt;direction:rtl}" +
            ".words div{border-bottom:0.2mm dotted #9aa6b8;padding:0.6mm 1mm}.words div:before{content:'\\25A2';color:#2A6AAB;margin-left:2mm}" +
            ".hd{font-size:10pt;color:#5B6984;text-align:center;margin-top:2mm}";
        // Solutions use two columns and fixed 123.5 mm rows, so four boards fill a page.
        string css = extra +
            ".sols{display:grid;grid-template-columns:1fr 1fr;grid-auto-rows:" + Brand.F(123.5) + "mm;align-items:center;justify-items:center}" +
            ".sol .cap{font-size:10pt;margin:0 0 1.5mm}" +
            // Two puzzles fill the page, a fixed half each, so the puzzles line up the same on every page.
            ".half{height:" + Brand.F(HalfH) + "mm;overflow:hidden;display:flex;flex-direction:column}" +
            ".half+.half{border-top:0.3mm dashed #c6ceda;padding-top:1mm}" +
            ".half .cap{font-size:12pt;margin:0 0 2mm;flex:none}" +
            ".half .row{display:flex;flex-direction:row;direction:rtl;justify-content:center;align-items:flex-start;gap:4mm;flex:1}" +
            ".half .words{margin:0;font-size:10pt;gap:1mm 3mm;align-content:start}.half .words div{line-height:4.6mm;padding:0.5mm 1mm;overflow:hidden}" +
            ".half .hd{font-size:8.5pt;margin-top:1mm;flex:none}";

        var sb = new StringBuilder(Brand.HtmlStart(title + " - PelmeRel מערכות ואוטומציה", css));
        int total = items.Count;

        if (perPage == 1)
        for (int k = 0; k < total; k++)
        {
            WordSearchEngine.Result it = items[k];
            int n = it.Size, wc = it.Placed.Count;

            int listRows = showList ? (wc + 3) / 4 : 0;    // rows of four words

            // Height left for the board: 237 mm less the list (10 mm plus 7.6 mm per row) and 8 mm
            // for the hint. With 15 words, 4 rows: 237-10-30.4-8 = 188.6 mm.
            double availH = 237 - (showList ? 10 + listRows * 7.6 : 0) - 8;
            // Cell size in mm, capped at 13 and fitted to 180 mm of width; for n=15, 180/15 = 12
            // is below 188.6/15 ≈ 12.57, giving a 180 mm board.
            double cs = Math.Min(13, Math.Min(180.0 / n, availH / n));

            sb.Append(Brand.PageStart("תפזורת", total > 1 ? "דף " + (k + 1) + " מתוך " + total : wc + " מילים"));
            sb.Append("<div class='cap'>" + Esc(titles != null && k < titles.Count ? titles[k] : title) + "</div><div class='wrap'>")
              .Append(Svg(it, cs, false)).Append("</div>");

            if (showList)
            {
                sb.Append("<div class='words'>");
                foreach (WordSearchEngine.Placed p in it.Placed) sb.Append("<div>").Append(Esc(p.Shown)).Append("</div>");
                sb.Append("</div>");
            }
            sb.Append("<div class='hd'>" + Hint(it) + "</div>").Append("</div></div>");
        }
        else
        {
            // Pages at two per page, rounded up: 5 puzzles take 3 pages, the last holding one.
            int pages = (total + 1) / 2;
            for (int k = 0; k < pages; k++)
            {
                // Subtitle: page numbers when there are several pages, otherwise a two-puzzle
                // label or, for a lone puzzle, its word count.
                sb.Append(Brand.PageStart("תפזורת", pages > 1 ? "דף " + (k + 1) + " מתוך " + pages : total > 1 ? "שתי תפזורות" : items[0].Placed.Count + " מילים"));
                for (int j = k * 2; j < Math.Min(total, k * 2 + 2); j++)
                    sb.Append(Half(items[j], titles != null && j < titles.Count ? titles[j] : title, showList));
                sb.Append("</div></div>");
            }
        }

        // Solution boards, four to an A4 page.
        if (withSolutions)
        {
            // Solution pages at four per page, rounded up; the j+1 numbering runs across pages so
            // each solution matches its puzzle's position.
            int sols = (total + 3) / 4;

            for (int k = 0; k < sols; k++)
            {
                sb.Append(Brand.PageStart("פתרונות", "תפזורת" + (sols > 1 ? " · דף " + (k + 1) + " מתוך " + sols : "")))
                  .Append("<div class='sols'>");
                for (int j = k * 4; j < Math.Min(total, k * 4 + 4); j++)
                {
                    WordSearchEngine.Result it = items[j];
                    // Solution cells are capped at 7.5 mm; for n=15 this gives 86/15 ≈ 5.73 mm, an
                    // 86 mm board.
                    double cs = Math.Min(7.5, Math.Min(86.0 / it.Size, 112.0 / it.Size));
                    sb.Append("<div class='sol'><div class='cap'>פתרון " + (j + 1) + (titles != null && j < titles.Count ? " · " + Esc(titles[j]) : "") + "</div>")
                      .Append(Svg(it, cs, true)).Append("</div>");
                }
                sb.Append("</div>").Append("</div></div>");
            }
        }
        return sb.Append(Brand.HtmlEnd()).ToString();
    }

    // One puzzle of a half page, the board with its word list beside it.
    private static string Half(WordSearchEngine.Result it, string cap, bool showList)
    {
        int n = it.Size, wc = it.Placed.Count;

        // The list takes as many columns as its words need at the height of the half.
        double availH = 109.35;

        int cols = 0;
        double colW = 0;
        if (showList && wc > 0)
        {
            // Rows per column: (int)(109.35/6.8) = 16.
            int fit = Math.Max(1, (int)(availH / RowH));
            // The list's column count, used as the grid column count below. For example, 20 words
            // at 16 per column give 2.
            cols = Math.Max(1, (wc + fit - 1) / fit);
            // Column width estimate: about 2 mm per character of the longest word plus 8 mm, held
            // between 28 and 60 mm, with 3 mm between columns; short words give 28 mm, so two
            // columns take 28*2+3 = 59 mm.
            double longest = it.Placed.Max(p => p.Shown.Length) * 2 + 8;
            colW = Math.Max(28, Math.Min(60, longest)) * cols + 3 * (cols - 1);
        }

        // With a 59 mm list and n=15, availW is 182-63 = 119 and cs = min(13, 119/15 ≈ 7.93,
        // 109.35/15 ≈ 7.29) = 7.29 mm.
        double availW = 182 - (colW > 0 ? colW + 4 : 0);
        double cs = Math.Min(13, Math.Min(availW / n, availH / n));
        var h = new StringBuilder("<div class='half'>");
        h.Append("<div class='cap'>" + Esc(cap) + "</div><div class='row'><div>")
          .Append(Svg(it, cs, false)).Append("</div>");
        // With no list (showList false or no words) colW stays 0 and the board may use the full
        // width.
        if (colW > 0)
        {
            h.Append("<div class='words' style='width:" + Brand.F(colW) + "mm;grid-template-columns:repeat(" + cols + ",1fr)'>");
            foreach (WordSearchEngine.Placed p in it.Placed) h.Append("<div>").Append(Esc(p.Shown)).Append("</div>");
            h.Append("</div>");
        }
        return h.Append("</div><div class='hd'>" + Hint(it) + "</div></div>").ToString();
    }

    /// <summary>
    /// A word with both steps nonzero marks the board diagonal; one running left to right (DC 1) or
    /// upward (DR -1) selects the all-directions wording, which takes precedence over the diagonal
    /// one.
    /// </summary>
    private static string Hint(WordSearchEngine.Result it)
    {
        bool diag = false, backwards = false;
        foreach (WordSearchEngine.Placed p in it.Placed)
        {
            if (p.DR != 0 && p.DC != 0) diag = true;
            if (p.DC == 1 || p.DR == -1) backwards = true;
        }
        return "המילים כתובות " + (backwards ? "בכל הכיוונים, גם הפוך" :
                                    diag ? "מימין לשמאל, מלמעלה למטה ובאלכסון" : "מימין לשמאל ומלמעלה למטה") + ". כל מילה מופיעה פעם אחת.";
    }

    // A coloured pen through each word gives a clear solution picture.
    private static readonly string[] Colors = { "#2A6AAB", "#F4795F", "#1E9E6A", "#9B5DE5", "#E0A100", "#00A6C8", "#D6336C", "#5B6984" };

    /// <summary>
    /// Each cell is 10 viewBox units while the printed size is n*cs mm, so cs alone scales the
    /// board and a cell's centre is at index*10+5.
    /// </summary>
    public static string Svg(WordSearchEngine.Result it, double cs, bool solution)
    {
        int n = it.Size;
        double mm = n * cs;
        var sb = new StringBuilder(string.Format(
            "<svg xmlns='http://www.w3.org/2000/svg' width='{0}mm' height='{1}mm' viewBox='0 0 {2} {3}'>",
            Brand.F(mm), Brand.F(mm), n * 10, n * 10));
        // Inset by half a unit so the 1-unit frame stroke is not clipped at the viewBox edge.
        sb.Append(string.Format("<rect x='0.5' y='0.5' width='{0}' height='{1}' rx='3' fill='#fff' stroke='#17263F' stroke-width='1'/>",
            n * 10 - 1, n * 10 - 1));

        if (solution)
        {
            int k = 0;
            foreach (WordSearchEngine.Placed p in it.Placed)
            {
                int r2 = p.R + p.DR * (p.Word.Length - 1), c2 = p.C + p.DC * (p.Word.Length - 1);
                // Strokes 8 of 10 units wide at 35% opacity, drawn before the letters so the
                // letters stay on top.
                sb.Append(string.Format(
                    "<line x1='{0}' y1='{1}' x2='{2}' y2='{3}' stroke='{4}' stroke-opacity='0.35' stroke-width='8' stroke-linecap='round'/>",
                    p.C * 10 + 5, p.R * 10 + 5, c2 * 10 + 5, r2 * 10 + 5, Colors[k++ % Colors.Length]));
            }
        }

        // In a solution, the letters that are not part of any word are greyed out.
        var hit = new HashSet<(int, int)>();
        // Filled from each word's Cells() only for a solution; otherwise it stays empty and every
        // letter gets the dark fill.
        if (solution)
            foreach (WordSearchEngine.Placed p in it.Placed)
                foreach (var cell in p.Cells()) hit.Add(cell);

        for (int r = 0; r < n; r++)
            for (int c = 0; c < n; c++)
            {
                string fill = (solution && !hit.Contains((r, c))) ? "#b8c1cf" : "#17263F";
                sb.Append(string.Format(
                    "<text x='{0}' y='{1}' text-anchor='middle' dominant-baseline='central' font-family='Segoe UI,Arial,sans-serif' font-size='6.6' font-weight='700' fill='{2}'>{3}</text>",
                    c * 10 + 5, r * 10 + 5, fill, Esc(it.Grid[r, c].ToString())));
            }

        return sb.Append("</svg>").ToString();
    }

    internal static string Esc(string t)
    {
        // & is replaced first so the entities added by the later replacements are not escaped
        // again; both quote kinds are covered, so the result fits text or a quoted attribute.
        return t.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&#39;").Replace("\"", "&quot;");
    }
}
