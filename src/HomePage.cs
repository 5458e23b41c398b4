/*
 * Builds the start screen: three game cards in a white scrolling area, each card holding one to
 * three buttons that call the supplied go callback with a route key. Card draws its own border and
 * top strip and stacks its buttons downward, skipping empty slots. A Resize handler on the area
 * recomputes the card positions so the row stays centred, with the first card in the array placed
 * rightmost to suit right-to-left reading.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>מסך הבית - שלושת המשחקים במסך אחד.</summary>
class HomePage : Page
{
    /// <summary>
    /// go receives the route key of whichever button is clicked; the page itself does not switch
    /// screens.
    /// </summary>
    public HomePage(Action<string> go)
    {
        Title = "משחקים להדפסה";
        Subtitle = "סודוקו · שחור ופתור · תפזורת — לשחק במחשב, להדפיס חוברות, וליצור משחקים משלכם";
        Welcome = "ברוכים הבאים! בחרו משחק בסרגל הצד או באחד הכרטיסים.";
        Help = "בסרגל הצד מימין יש את שלושת המשחקים. בכל משחק:\n" +
               "• לשחק — משחקים על המסך, עם רמז, בדיקה והצגת פתרון.\n" +
               "• להדפיס משחקים — בוחרים רמה וכמות ומקבלים קובץ PDF בגודל A4, עם דף פתרונות.\n" +
               "• בשחור ופתור אפשר גם ליצור ציורים ומאגרים, לבד או מתמונה.\n" +
               "• בתפזורת מקלידים מילים, שומרים רשימות בשם ומדפיסים.";

        var area = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, AutoScroll = true };
        // Each card takes exactly three (label, key) slots, and a null label marks an unused slot.
        var cards = new[]
        {
            Card("סודוקו", "המספרים 1 עד 9 בכל שורה, עמודה וריבוע.\n4 רמות קושי, פותר לסודוקו מעיתון.",
                ("▶  לשחק", "sudoku-play"), ("⎙  להדפיס משחקים", "sudoku-print"), (null, null), go),
            Card("שחור ופתור", "משחירים משבצות לפי המספרים, ומתגלה ציור.\nמאגרי ציורים, חנוכה, ציור משלכם ותמונה.",
                ("▶  לשחק", "nono-play"), ("⎙  להדפיס משחקים", "nono-print"), ("✎  ליצור ציורים ומאגרים", "nono-create"), go),
            Card("תפזורת", "מקלידים רשימת מילים ומקבלים תפזורת.\nשומרים רשימות בשם ומדפיסים כמה שרוצים.",
                ("⎙  ליצור ולהדפיס", "words"), (null, null), (null, null), go)
        };
        foreach (var c in cards) area.Controls.Add(c);

        // ממרכזים את הכרטיסים לפי גודל המסך, בכל שינוי גודל
        area.Resize += (s, e) =>
        {
            // The width 330 matches the panel size set in Card. Example: with a 1200-pixel-wide
            // area, total is 3*330+2*30 = 1050, left is 75, and card 0 sits at 75+2*360 = 795, the
            // right end of the row.
            const int w = 330, gap = 30;
            int total = cards.Length * w + (cards.Length - 1) * gap;
            // The minimums keep cards from sliding off the left or top edge when the area is
            // smaller than the row; AutoScroll then lets the user reach the rest.
            int left = Math.Max(20, (area.ClientSize.Width - total) / 2);
            int top = Math.Max(30, (area.ClientSize.Height - 360) / 2 - 20);
            for (int i = 0; i < cards.Length; i++)
                cards[i].Location = new Point(left + (cards.Length - 1 - i) * (w + gap), top);
        };
        Controls.Add(area);
    }

    /// <summary>
    /// Returns a 330x360 panel; a, b and c are (label, key) pairs in top-to-bottom order.
    /// </summary>
    static Panel Card(string name, string desc, (string, string) a, (string, string) b, (string, string) c, Action<string> go)
    {
        var p = new Panel
        {
            Size = new Size(330, 360),
            BackColor = Color.White,
            RightToLeft = RightToLeft.Yes
        };
        // The border is inset by one pixel and sized Width-3 so the 2-pixel pen stays inside the
        // panel; the 8-pixel blue strip is then painted across the top.
        p.Paint += (s, e) =>
        {
            using (var pen = new Pen(Brand.Line, 2)) e.Graphics.DrawRectangle(pen, 1, 1, p.Width - 3, p.Height - 3);
            using (var brush = new SolidBrush(Brand.Blue)) e.Graphics.FillRectangle(brush, 0, 0, p.Width, 8);
        };
        p.Controls.Add(new Label { Text = name, Font = new Font("Segoe UI", 20, FontStyle.Bold), ForeColor = Brand.Ink,
            Location = new Point(20, 24), Size = new Size(290, 44), TextAlign = ContentAlignment.MiddleLeft });
        p.Controls.Add(new Label { Text = desc, Font = new Font("Segoe UI", 10.5f), ForeColor = Brand.Muted,
            Location = new Point(20, 72), Size = new Size(290, 70), TextAlign = ContentAlignment.TopLeft });
        // Buttons start at y=160 and step 56 pixels (46 high plus a 10-pixel gap), so only the
        // first button placed is primary.
        int y = 160;
        foreach (var (label, key) in new[] { a, b, c })
        {
            if (label == null) { continue; }
            var btn = Ui.Button(label, primary: y == 160);
            btn.SetBounds(20, y, 290, 46);
            // key is the foreach variable, so each lambda captures its own button's key.
            btn.Click += (s, e) => go(key);
            p.Controls.Add(btn);
            y += 56;
        }
        return p;
    }
}
