/*
 * Edits, previews, saves and prints word-search puzzles: the word box, level and size choices feed
 * WordSearchEngine.Generate, whose Result is kept in cur and drawn by PaintPreview. Edits do not
 * build right away; each change restarts the debounce timer and its tick runs Build, while the
 * loading flag silences those change events whenever the code itself fills the fields. Saved lists
 * come from WordList and fill the list box, selecting one name opens it, and the loaded field
 * remembers which name the editor holds so reselecting or saving it does not reopen or prompt.
 * Export prints several boards from the open words and ExportMany prints several saved lists, both
 * through Brand.Export and WordSearchPrint.Html.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

internal class WordSearchPage : Page
{
    /// <summary>
    /// Multi-select list: one selected name opens in the editor, while several selected names are
    /// what ExportMany prints and Delete removes.
    /// </summary>
    private readonly ListBox lists;
    private readonly ComboBox level, size;

    private readonly TextBox title, words;
    private readonly NumericUpDown copies;
    private readonly CheckBox withSol, showSol;
    private readonly ComboBox perPage;
    private readonly Label report, info;
    private readonly DoubleBufferedPanel preview;
    /// <summary>
    /// The board shown and the first one printed; null means the placeholder text is drawn and
    /// Export must build before it has anything.
    /// </summary>
    private WordSearchEngine.Result cur;
    /// <summary>True when the last build made no board, so cur is from earlier words.</summary>
    private bool stale;
    /// <summary>
    /// Name of the saved list now in the editor, null for a new one; the selection handler and Save
    /// compare against it.
    /// </summary>
    private string loaded;
    /// <summary>
    /// Set while Open and NewList write the fields, so Later ignores the change events those writes
    /// raise.
    /// </summary>
    private bool loading;

    // A new puzzle per keystroke would be unusable, so the puzzle is made shortly after typing stops.
    private readonly Timer debounce = new Timer { Interval = 700 };

    public WordSearchPage()
    {
        Title = "תפזורת · ליצור ולהדפיס";
        Subtitle = "מקלידים מילים, שומרים רשימות בשם, ומדפיסים כמה שרוצים";
        Welcome = "בחרו תפזורת שמורה מהרשימה, או \"תפזורת חדשה\" והקלידו מילים.";
        Help = "יצירת תפזורת:\n" +
            "1. \"תפזורת חדשה\", כותבים כותרת ומקלידים מילים — כל מילה בשורה (או מופרדות בפסיק). אפשר גם צירופים כמו \"בית המקדש\".\n" +
            "2. בוחרים קושי וגודל. התצוגה מתעדכנת לבד.\n" +
            "3. \"שמור\" — הרשימה נשמרת בשם הכותרת ומופיעה ברשימת התפזורות השמורות. אפשר לפתוח אותה שוב, לשנות ולשמור.\n" +
            "4. הדפסה: כמה תפזורות שונות מאותן מילים, או מסמנים כמה תפזורות שמורות ברשימה (Ctrl ולחיצה) ומדפיסים את כולן בקובץ אחד.\n" +
            "5. \"כמה משחקים בעמוד\": תפזורת אחת בעמוד (רגיל), או 2 בעמוד — אחת מעל השנייה, עם רשימת המילים ליד הלוח. הפתרונות תמיד 4 בדף.\n\n" +
            "כל מילה מופיעה בלוח פעם אחת בלבד, והתוכנה בודקת את זה.";

        var center = new Panel { BackColor = Color.White };

        var right = new Panel
        {
            Dock = DockStyle.Right,
            Width = 300,
            Padding = new Padding(16, 0, 0, 0),
            RightToLeft = RightToLeft.Yes
        };
        var titleLabel = new Label { Text = "כותרת התפזורת:", Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.BottomLeft };
        title = new TextBox { Dock = DockStyle.Top, Font = new Font("Segoe UI", 13, FontStyle.Bold) };
        var wordsLabel = new Label { Text = "המילים — כל מילה בשורה:", Dock = DockStyle.Top, Height = 32, TextAlign = ContentAlignment.BottomLeft };
        words = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, Font = new Font("Segoe UI", 12.5f) };
        report = new Label { Dock = DockStyle.Bottom, Height = 110, ForeColor = Brand.BlueDark, TextAlign = ContentAlignment.TopLeft, Padding = new Padding(0, 8, 0, 0) };
        // The Fill control is added first because WinForms docks controls in reverse order of
        // addition, so the top and bottom controls take their space and the word box gets what
        // remains.
        right.Controls.Add(words);
        right.Controls.Add(report);
        right.Controls.Add(wordsLabel);
        right.Controls.Add(title);
        right.Controls.Add(titleLabel);

        preview = new DoubleBufferedPanel { Dock = DockStyle.Fill, BackColor = Color.White, RightToLeft = RightToLeft.No };
        preview.Paint += PaintPreview;
        // The cell size in PaintPreview depends on the panel size, so a resize must repaint.
        preview.Resize += (s, e) => preview.Invalidate();

        var bar = new FlowLayoutPanel
        {
            Dock = DockStyle.Top,
            Height = 46,
            RightToLeft = RightToLeft.Yes,
            FlowDirection = FlowDirection.LeftToRight
        };
        var redo = Ui.Button("ערבב מחדש", false);
        redo.Size = new Size(140, 36);
        // Builds again from the same words with a fresh Random, so a new arrangement appears.
        redo.Click += (s, e) => Build();
        showSol = new CheckBox { Text = "הצג פתרון", AutoSize = true, Margin = new Padding(16, 10, 0, 0) };
        showSol.CheckedChanged += (s, e) => preview.Invalidate();
        bar.Controls.Add(redo);
        bar.Controls.Add(showSol);

        // Same docking rule: right is docked first at full height, then bar across the rest of the
        // top, and preview fills the remainder.
        center.Controls.Add(preview);
        center.Controls.Add(bar);
        center.Controls.Add(right);

        var side = Layout(center,
            "כותבים כותרת ומילים, והתפזורת נבנית לבד. \"שמור\" שומר את הרשימה בשם. " +
            "מדפיסים תפזורת אחת, כמה מאותן מילים, או כמה תפזורות שמורות יחד.");

        side.Head("התפזורות השמורות");
        lists = side.List(210);
        lists.SelectionMode = SelectionMode.MultiExtended;
        side.Pair("תפזורת חדשה", NewList, "מחק", Delete);
        side.Btn("שמור", Save);

        side.Head("הגדרות");
        level = side.Combo("קושי:", WordSearchEngine.Levels);
        level.SelectedIndex = 1;
        var sizes = new List<string> { "אוטומטי" };
        // Index 0 is automatic and index i means i+7 cells per side, so sizes 8 through 25 sit at
        // indices 1 through 18; SizeVal and Open rely on this mapping.
        for (int n = 8; n <= 25; n++) sizes.Add(n + " על " + n);
        size = side.Combo("גודל הלוח:", sizes.ToArray());

        side.Head("הדפסה");
        copies = side.Num("כמה תפזורות שונות מהמילים האלה:", 1, 100, 1);
        perPage = side.PerPage("תפזורת אחת", "תפזורות", WordSearchPrint.PerPageOptions, 1);
        withSol = side.Check("לצרף דפי פתרונות", true);
        side.Btn("צור קובץ להדפסה", Export);
        side.Btn("קובץ אחד מכל התפזורות המסומנות", ExportMany, false,
            "מסמנים כמה תפזורות ברשימה למעלה עם Ctrl ולחיצה");
        info = side.Note(PerPageNote(1), 44);
        perPage.SelectedIndexChanged += (s, e) => info.Text = PerPageNote(Side.PerPageValue(perPage));

        // Choosing a saved puzzle in the list opens it for editing.
        lists.SelectedIndexChanged += (s, e) =>
        {
            // Only a single selection opens, so Ctrl-selecting several names for printing leaves
            // the editor alone; comparing with loaded skips the reselection Reload makes after
            // saving.
            if (lists.SelectedItems.Count == 1 && (lists.SelectedItem as string) != loaded) Open(lists.SelectedItem as string);
        };
        debounce.Tick += (s, e) =>
            {
                // Stopping first makes the timer fire once per pause instead of every 700 ms.
                debounce.Stop();
                Build();
            };
        words.TextChanged += (s, e) => Later();
        level.SelectedIndexChanged += (s, e) => Later();
        size.SelectedIndexChanged += (s, e) => Later();

        // After seeding, selecting the first saved name opens it through the handler above, since
        // loaded is still null; with no saved lists a new puzzle starts instead.
        WordList.Seed();
        Reload(null);
        if (lists.Items.Count > 0) lists.SelectedIndex = 0;
        else NewList();
    }

    private static string PerPageNote(int pp)
    {
        return pp == 1
            ? "כל תפזורת בדף A4 עם רשימת המילים, ופתרונות ארבעה בדף."
            : "שתי תפזורות בכל דף A4, אחת מעל השנייה, עם רשימת המילים ליד הלוח. פתרונות ארבעה בדף.";
    }

    /// <summary>
    /// Restarts the countdown on each change, so Build runs only 700 ms after the last one.
    /// </summary>
    private void Later()
    {
        if (loading) return;
        debounce.Stop();
        debounce.Start();
    }

    private void Reload(string select)
    {
        lists.Items.Clear();
        foreach (string n in WordList.Names()) lists.Items.Add(n);
        if (select != null)
        {
            // loaded is set before the selection so the SelectedIndexChanged handler sees the same
            // name and does not reopen the file.
            loaded = select;
            int i = lists.Items.IndexOf(select);
            if (i >= 0) { lists.ClearSelected(); lists.SelectedIndex = i; }
        }
    }

    /// <summary>
    /// Fills the editor from a saved list, then builds at once instead of waiting for the timer.
    /// The stored level is clamped to 0..2 and a size outside 8..25 falls back to automatic; a
    /// stored size of 12 selects index 5, the 12 by 12 entry.
    /// </summary>
    private void Open(string name)
    {
        if (name == null) return;

        try
        {
            WordList w = WordList.Load(name);
            loading = true;
            title.Text = w.Title;
            words.Text = w.Words;
            level.SelectedIndex = Math.Max(0, Math.Min(2, w.Level));
            size.SelectedIndex = (w.Size >= 8 && w.Size <= 25) ? w.Size - 7 : 0;
            loaded = name;
        }
        catch (Exception ex)
        {
            Ui.Say("לא הצלחתי לפתוח: " + ex.Message);
        }
        finally
        {
            loading = false;
        }

        Build();
        Ui.Status("נפתחה התפזורת \"" + name + "\".");
    }

    private void NewList()
    {
        loading = true;
        loaded = null;
        // Clearing the selection fires the list handler with nothing selected, so nothing is
        // opened.
        lists.ClearSelected();
        title.Text = "תפזורת חדשה";
        words.Text = "";
        loading = false;

        // With cur null the preview shows the placeholder, and Export will build before printing.
        cur = null;
        preview.Invalidate();
        report.Text = "";
        title.Focus();
        title.SelectAll();
        Ui.Status("תפזורת חדשה: כתבו כותרת והקלידו מילים, כל מילה בשורה.");
    }

    private void Save()
    {
        string t = title.Text.Trim();
        if (t.Length == 0) { Ui.Say("כתבו כותרת לתפזורת — זה גם השם שלה ברשימה."); return; }
        if (WordSearchEngine.ParseWords(words.Text).Count == 0) { Ui.Say("אין מילים לשמור."); return; }

        // The list name is the file name WordList.PathOf makes from the title, which is what the
        // saved list shows and what decides which file is written.
        string name = Path.GetFileNameWithoutExtension(WordList.PathOf(t));
        // Overwriting asks only when the file belongs to another list; saving the open list again
        // replaces it silently.
        if (name != loaded && File.Exists(WordList.PathOf(t)) && !Ui.Ask("כבר יש תפזורת בשם \"" + name + "\". להחליף אותה?")) return;

        // SizeVal stores 0 for automatic, which Open maps back to index 0.
        new WordList { Title = t, Words = words.Text.Trim(), Level = level.SelectedIndex, Size = SizeVal }
            .Save(name);
        Reload(name);
        Ui.Status("התפזורת \"" + name + "\" נשמרה.");
    }

    private void Delete()
    {
        var sel = lists.SelectedItems.Cast<string>().ToList();
        if (sel.Count == 0) { Ui.Status("לא נבחרה תפזורת למחיקה."); return; }
        if (!Ui.Ask(sel.Count == 1 ? "למחוק את התפזורת \"" + sel[0] + "\"?" : "למחוק " + sel.Count + " תפזורות?")) return;

        var failed = new List<string>();
        // Each file is deleted on its own, so one failure is reported by name and does not stop
        // the rest.
        foreach (string n in sel)
            try { File.Delete(Path.Combine(WordList.Folder, n + ".txt")); } catch (Exception ex) { failed.Add(n + " (" + ex.Message + ")"); }

        // loaded is left as it was here; NewList below clears it when anything was deleted.
        Reload(null);
        // The open puzzle may be among the deleted ones, so the editor starts over empty, unless
        // nothing was deleted.
        if (failed.Count < sel.Count) NewList();
        Ui.Status(failed.Count == 0 ? "נמחק." : "לא הצלחתי למחוק: " + string.Join(", ", failed) + ".");
    }

    // Cells per side, 0 lets the engine pick the board size itself.
    private int SizeVal { get { return size.SelectedIndex > 0 ? size.SelectedIndex + 7 : 0; } }

    /// <summary>
    /// Parses the words, generates a board with a new Random, and writes the size, the placed
    /// count, the words that did not fit and the engine's notes to the report. With no words cur is
    /// cleared and the placeholder returns.
    /// </summary>
    private void Build()
    {
        var ws = WordSearchEngine.ParseWords(words.Text);
        if (ws.Count == 0) { cur = null; report.Text = "אין עדיין מילים."; preview.Invalidate(); return; }

        // Generate runs on the UI thread, so the wait cursor shows while it works.
        Cursor = Cursors.WaitCursor;
        var r = WordSearchEngine.Generate(ws, SizeVal, level.SelectedIndex, new Random());
        Cursor = Cursors.Default;

        var lines = new List<string>();
        if (r.Grid != null) lines.Add("לוח " + r.Size + " על " + r.Size + ", " + r.Placed.Count + " מילים. כל מילה מופיעה פעם אחת בלבד.");
        if (r.NotPlaced.Count > 0) lines.Add("לא נכנסו (הלוח קטן מדי): " + string.Join(", ", r.NotPlaced) + ".");
        lines.AddRange(r.Notes);
        report.Text = string.Join("\n", lines);

        // A build without a board keeps the previous board on screen and sets stale, so Export
        // refuses instead of printing a board from earlier words.
        if (r.Grid != null) cur = r;
        stale = r.Grid == null;
        preview.Invalidate();
    }

    private void Export()
    {
        // This builds only when nothing is previewed yet or a build still waits for the pause in
        // typing, so the first printed puzzle is the one on screen, from the current words.
        if (cur == null || debounce.Enabled) { debounce.Stop(); Build(); }
        if (cur == null || stale) { Ui.Status(cur == null ? "אין מילים." : "מהמילים האלה לא נבנה לוח, ולכן אין מה להדפיס."); return; }

        // n is the total number of boards, counting the one on screen.
        int n = (int)copies.Value, pp = Side.PerPageValue(perPage);
        string name = title.Text.Trim().Length > 0 ? title.Text.Trim() : "תפזורת";
        var items = new List<WordSearchEngine.Result>();

        // Brand.Export takes the HTML from this callback; a null path is reported as cancelled.
        string path = Brand.Export(name, () =>
            {
                items.Add(cur);
                // A few more arrangements of the same words, differently shifted each time.
                var rnd = new Random();
                var ws = WordSearchEngine.ParseWords(words.Text);
                // Builds n-1 more from one shared Random; a build without a board is dropped, so
                // asking for 5 with one failure prints 4.
                for (int i = 1; i < n; i++)
                {
                    Ui.Status("בונה " + (i + 1) + " מתוך " + n + "...");
                    // Lets the status text repaint between builds.
                    Application.DoEvents();
                    var r = WordSearchEngine.Generate(ws, SizeVal, level.SelectedIndex, rnd);
                    if (r.Grid != null) items.Add(r);
                }
                return WordSearchPrint.Html(items, name, withSol.Checked, true, null, pp);
            });

        // items.Count is reported rather than n, since failed builds were left out.
        Ui.Status(path == null ? "בוטל." : items.Count + " תפזורות. " + path);
    }

    // The saved puzzles selected in the list become one file.
    private void ExportMany()
    {
        var sel = lists.SelectedItems.Cast<string>().ToList();
        // A single puzzle is printed with the other button, so fewer than two names is refused.
        if (sel.Count < 2)
        { Ui.Say("מסמנים ברשימת התפזורות השמורות כמה תפזורות: לוחצים על הראשונה, ואז Ctrl ולחיצה על כל אחת נוספת."); return; }

        var items = new List<WordSearchEngine.Result>();
        var titles = new List<string>();
        int pp = Side.PerPageValue(perPage);

        string path = Brand.Export("תפזורות x" + sel.Count, () =>
            {
                var rnd = new Random();
                foreach (string n in sel)
                {
                    Ui.Status("בונה את \"" + n + "\"...");
                    Application.DoEvents();
                    // Each list is built with its own saved size and level, the level clamped as
                    // in Open, not with the current settings.
                    WordList w = WordList.Load(n);
                    var r = WordSearchEngine.Generate(WordSearchEngine.ParseWords(w.Words), w.Size,
                                                       Math.Max(0, Math.Min(2, w.Level)), rnd);
                    // A title is added only with its board, so titles[j] stays the name of
                    // items[j] even when one list fails.
                    if (r.Grid != null) { items.Add(r); titles.Add(w.Title); }
                }
                return WordSearchPrint.Html(items, "תפזורות", withSol.Checked, true, titles, pp);
            });

        Ui.Status(path == null ? "בוטל." : items.Count + " תפזורות בקובץ אחד. " + path);
    }

    /// <summary>
    /// Semi-transparent (alpha 110) so letters under a solution stroke stay readable; colours
    /// repeat from the seventh word on.
    /// </summary>
    private static readonly Color[] Marks =
    {
        Color.FromArgb(110, 42, 106, 171), Color.FromArgb(110, 244, 121, 95), Color.FromArgb(110, 30, 158, 106),
        Color.FromArgb(110, 155, 93, 229), Color.FromArgb(110, 224, 161, 0), Color.FromArgb(110, 0, 166, 200)
    };

    private void PaintPreview(object s, PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        if (cur == null)
        {
            using (var f = new Font("Segoe UI", 14))
                TextRenderer.DrawText(g, "כאן תופיע התפזורת", f, preview.ClientRectangle,
                                      Brand.Muted, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            return;
        }

        int n = cur.Size;
        // Pixels per cell: the shorter side less a 10 px margin, split into n and held between 10
        // and 56. For a 600x500 panel and n=15, (500-10)/15 = 32, x0 = (600-480)/2 = 60, y0 =
        // (500-480)/2 = 10.
        int cell = Math.Max(10, Math.Min(56, (Math.Min(preview.Width, preview.Height) - 10) / n));
        int x0 = (preview.Width - cell * n) / 2;
        // The floor of 4 keeps the top frame visible when the board is taller than the panel.
        int y0 = Math.Max(4, (preview.Height - cell * n) / 2);

        // Solution strokes are drawn before the letters so the letters lie on top.
        if (showSol.Checked)
        {
            int k = 0;
            foreach (var p in cur.Placed)
            {
                Color c = Marks[k++ % Marks.Length];
                // End cell is the start plus length-1 steps in the word's direction; R=2, DR=1 and
                // a 5-letter word end at row 6.
                int r2 = p.R + p.DR * (p.Word.Length - 1);
                int c2 = p.C + p.DC * (p.Word.Length - 1);
                // A stroke 0.78 of a cell wide with round caps runs from the first to the last
                // cell centre, covering every letter of the word.
                using (var pen = new Pen(c, cell * 0.78f) { StartCap = System.Drawing.Drawing2D.LineCap.Round, EndCap = System.Drawing.Drawing2D.LineCap.Round })
                    g.DrawLine(pen, x0 + p.C * cell + cell / 2, y0 + p.R * cell + cell / 2,
                               x0 + c2 * cell + cell / 2, y0 + r2 * cell + cell / 2);
            }
        }

        // Letter height is half a cell in pixels, so text scales with the board.
        using (var f = new Font("Segoe UI", cell * 0.5f, FontStyle.Bold, GraphicsUnit.Pixel))
        using (var b = new SolidBrush(Brand.Ink))
        using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
        {
            for (int r = 0; r < n; r++)
                for (int c = 0; c < n; c++)
                    g.DrawString(cur.Grid[r, c].ToString(), f, b, new RectangleF(x0 + c * cell, y0 + r * cell, cell, cell), sf);

            // Frame drawn 2 px outside the grid on every side.
            using (var pen = new Pen(Brand.Ink, 2))
                g.DrawRectangle(pen, x0 - 2, y0 - 2, n * cell + 4, n * cell + 4);
        }
    }
}
