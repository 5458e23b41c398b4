/*
 * Runs a playable sudoku page: a board above a digit pad, and a side panel for new games, help
 * actions and entering a puzzle by hand. Puzzles come either from SudokuEngine.Generate or from
 * digits the player typed and then solved, and both paths end in board.Load with a known solution.
 * After each board edit OnChanged compares the board with the solution to detect completion. Two
 * flags steer the clock: done freezes it once the puzzle is finished or revealed, and typing hides
 * it for hand-entered puzzles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>לשחק בסודוקו - לוח חדש או סודוקו מעיתון.</summary>
class SudokuPlayPage : Page
{
    static readonly string[] Levels = { "קל", "בינוני", "קשה", "מומחה" };
    readonly ComboBox level;
    readonly SudokuBoard board = new SudokuBoard();
    /// <summary>
    /// Fires every second to refresh the elapsed-time label.
    /// </summary>
    readonly Timer timer = new Timer { Interval = 1000 };
    readonly Label clock;
    DateTime started;
    /// <summary>
    /// done means the current puzzle is solved or its solution was shown; typing means it was
    /// entered by hand, so no time is shown or reported.
    /// </summary>
    bool done, typing;

    public SudokuPlayPage()
    {
        Title = "סודוקו · לשחק";
        Subtitle = "לוח חדש בכל פעם, עם פתרון אחד בלבד";
        Welcome = "בוחרים רמה ולוחצים \"לוח חדש\". לוחצים על משבצת ומקלידים מספר.";
        Help = "איך משחקים סודוקו:\n" +
               "בכל שורה, בכל עמודה ובכל ריבוע של 3 על 3 צריכים להופיע המספרים 1 עד 9, כל מספר פעם אחת.\n\n" +
               "לוחצים על משבצת ומקלידים מספר, או לוחצים על מספר בשורה שמתחת ללוח. חיצים — לזוז בין המשבצות. Delete — מחיקה.\n" +
               "כשבוחרים משבצת, אותו מספר מודגש בכל הלוח.\n\n" +
               "F2 לוח חדש · F3 רמז · F4 בדוק אותי · F5 הצג פתרון.\n\n" +
               "סודוקו מעיתון: \"לוח ריק להקלדה\", מקלידים את המספרים, ולוחצים \"פתור את מה שהקלדתי\".";

        var main = new Panel();
        var pad = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 58, FlowDirection = FlowDirection.LeftToRight,
            RightToLeft = RightToLeft.No, Padding = new Padding(0, 8, 0, 0) };
        for (int n = 1; n <= 9; n++)
        {
            var b = Ui.Button(n.ToString(), primary: false);
            b.Size = new Size(48, 44);
            b.Font = new Font("Segoe UI", 15, FontStyle.Bold);
            // Copies n so each button's lambda captures its own digit instead of the shared loop
            // variable.
            int d = n;
            // Focus returns to the board after each pad click so keyboard entry keeps working.
            b.Click += (s, e) => { board.Put(d); board.Focus(); };
            pad.Controls.Add(b);
        }
        var eraser = Ui.Button("מחק", primary: false);
        eraser.Size = new Size(70, 44);
        eraser.Click += (s, e) => { board.Put(0); board.Focus(); };
        pad.Controls.Add(eraser);
        // Width of the pad contents: nine 48-pixel digits, the 70-pixel eraser and 10*6 for
        // spacing, 562 pixels in all; the left padding centres that width.
        pad.Resize += (s, e) => { const int w = 9 * 48 + 70 + 10 * 6; pad.Padding = new Padding(Math.Max(0, (pad.Width - w) / 2), 8, 0, 0); };
        main.Controls.Add(board);
        board.Dock = DockStyle.Fill;
        main.Controls.Add(pad);

        var side = Layout(main, "בכל שורה, עמודה וריבוע של 3 על 3 — המספרים 1 עד 9, כל אחד פעם אחת. לוחצים על משבצת ומקלידים, או בוחרים מספר מהשורה שמתחת ללוח.");

        side.Head("משחק חדש");
        // Index 1, the second of the four levels, is the default.
        level = side.Combo("רמת קושי:", Levels); level.SelectedIndex = 1;
        side.Btn("לוח חדש", NewGame, true, "F2");
        clock = side.Info(26);

        side.Head("עזרה במשחק");
        side.Btn("רמז — משבצת אחת נכונה", Hint, false, "F3");
        side.Btn("בדוק אותי — מה שגוי באדום", Check, false, "F4");
        side.Btn("הצג פתרון", ShowSolution, false, "F5");
        // Restarts with the same givens and solution, and the clock from zero. Load copies Given,
        // so passing it back is fine.
        side.Btn("התחל את הלוח מחדש", () => { board.Load(board.Given, board.Sol); done = false; started = DateTime.Now; Ui.Status("הלוח נוקה, אותם מספרים נתונים. בהצלחה!"); }, false, null);

        side.Head("סודוקו מעיתון או מחוברת");
        side.Note("מנקים את הלוח, מקלידים את המספרים הנתונים, ולוחצים \"פתור\". אפשר גם לבקש רמזים.", 0);
        side.Pair("לוח ריק להקלדה", Blank, "פתור את מה שהקלדתי", SolveTyped);

        side.Head("מקרא");
        side.Note("כחול כהה — מספר נתון.  כחול — שהקלדת.\nירוק — רמז או פתרון.  אדום — טעות.", 0);

        board.Changed += OnChanged;
        timer.Tick += (s, e) => { if (!done && !typing) { clock.Text = "זמן: " + (DateTime.Now - started).ToString(@"mm\:ss"); } };
        NewGame();
        timer.Start();
    }

    public override void Activated() { board.Focus(); }

    public override bool Key(Keys k) { return PlayKey(k, NewGame, Hint, Check, ShowSolution); }

    void NewGame()
    {
        // Generation runs on the UI thread, so the wait cursor stays until it returns.
        Cursor = Cursors.WaitCursor;
        Ui.Status("מכין לוח...");
        int[] sol;
        var given = SudokuEngine.Generate(level.SelectedIndex, out sol);
        board.Load(given, sol);
        Cursor = Cursors.Default;
        // Counts the clues for the status message.
        int n = 0; foreach (int v in given) { if (v != 0) { n++; } }
        done = false; typing = false; started = DateTime.Now;
        board.Focus();
        Ui.Status(string.Format("לוח חדש ברמת {0}, {1} מספרים נתונים. בהצלחה!", Levels[level.SelectedIndex], n));
    }

    void OnChanged()
    {
        // Nothing to compare without a known solution, and a finished puzzle is not announced
        // twice.
        if (board.Sol == null || done) { return; }
        for (int i = 0; i < 81; i++) { if (board.At(i) != board.Sol[i]) { return; } }
        done = true;
        Ui.Status("כל הכבוד! פתרת את הלוח" + (typing ? "" : " בזמן " + (DateTime.Now - started).ToString(@"mm\:ss")) + " 🎉");
    }

    void Check()
    {
        if (board.Sol == null) { Ui.Status("אין פתרון ללוח. לחצו \"פתור את מה שהקלדתי\" או \"לוח חדש\"."); return; }
        int wrong = 0, empty = 0;
        // Empty cells are counted, not flagged; clue cells are never flagged. Wrong flags stay
        // until the cell is edited through Put or the board is reloaded.
        for (int i = 0; i < 81; i++)
        {
            if (board.At(i) == 0) { empty++; }
            else if (board.Given[i] == 0 && board.Val[i] != board.Sol[i]) { wrong++; board.Wrong[i] = true; }
        }
        board.Invalidate();
        Ui.Status(wrong == 0 && empty == 0 ? "כל הכבוד! הפתרון נכון 🎉" :
                  wrong == 0 ? string.Format("אין טעויות עד עכשיו. נשארו {0} משבצות ריקות.", empty) :
                  string.Format("טעויות: {0} (מסומנות באדום). משבצות ריקות: {1}.", wrong, empty));
    }

    void Hint()
    {
        if (board.Sol == null) { Ui.Status("אין פתרון ללוח הזה עדיין."); return; }
        var cand = new List<int>();
        // A selected cell that is empty or incorrect gets the hint; otherwise one of all such
        // cells is picked at random.
        if (board.Sel >= 0 && board.At(board.Sel) != board.Sol[board.Sel]) { cand.Add(board.Sel); }
        else
        {
            for (int i = 0; i < 81; i++) { if (board.At(i) != board.Sol[i]) { cand.Add(i); } }
        }
        if (cand.Count == 0) { Ui.Status("הלוח כבר פתור."); return; }
        int c = cand[new Random().Next(cand.Count)];
        // Writes Val directly instead of using Put, so Changed is not raised; OnChanged is called
        // explicitly below to catch a hint that completes the board.
        board.Val[c] = board.Sol[c]; board.Hinted[c] = true; board.Wrong[c] = false; board.Sel = c;
        board.Invalidate();
        // Row and column are shown 1-based: cell 40 is row 5, column 5.
        Ui.Status(string.Format("רמז בירוק: שורה {0}, עמודה {1}. טיפ: בוחרים משבצת ולוחצים רמז כדי לקבל רמז דווקא בה.", c / 9 + 1, c % 9 + 1));
        OnChanged();
    }

    void ShowSolution()
    {
        // Without a known solution this tries to solve what was typed, which loads the puzzle but
        // does not fill it in.
        if (board.Sol == null) { SolveTyped(); return; }
        for (int i = 0; i < 81; i++)
        {
            if (board.Given[i] == 0 && board.Val[i] != board.Sol[i]) { board.Val[i] = board.Sol[i]; board.Hinted[i] = true; board.Wrong[i] = false; }
        }
        // Marking done stops the clock and suppresses a later completion message.
        done = true;
        board.Invalidate();
        Ui.Status("זה הפתרון. המספרים שהשלמנו בירוק.");
    }

    void Blank()
    {
        // With a null solution, hints, checks and completion detection have nothing to compare
        // against until SolveTyped runs.
        board.Load(new int[81], null);
        board.Sol = null;
        typing = true; done = false;
        clock.Text = "";
        board.Sel = 0;
        board.Focus();
        Ui.Status("הלוח ריק. הקלידו את הסודוקו (חיצים לזוז), ולחצו \"פתור את מה שהקלדתי\".");
    }

    void SolveTyped()
    {
        var given = new int[81];
        int n = 0;
        // Everything on the board, clues and entries alike, becomes a clue of the new puzzle.
        for (int i = 0; i < 81; i++) { given[i] = board.At(i); if (given[i] != 0) { n++; } }
        // 17 is the fewest clues a sudoku with a unique solution can have.
        if (n < 17) { Ui.Status(string.Format("הוקלדו רק {0} מספרים. בסודוקו אמיתי יש לפחות 17.", n)); return; }
        if (!SudokuEngine.Valid(given)) { Ui.Status("יש מספר שחוזר פעמיים בשורה, בעמודה או בריבוע. בדקו את ההקלדה."); return; }
        // Counting up to 2 separates no solution, exactly one and more than one; Solve then
        // supplies one solution to load.
        int cnt = SudokuEngine.SolutionCount(given, 2);
        var sol = SudokuEngine.Solve(given);
        if (cnt == 0 || sol == null) { Ui.Status("לסודוקו הזה אין פתרון. בדקו שהמספרים הוקלדו נכון."); return; }
        board.Load(given, sol);
        typing = true; done = false;
        Ui.Status((cnt > 1 ? "שימו לב: לסודוקו הזה יש יותר מפתרון אחד. " : "הסודוקו תקין ויש לו פתרון אחד. ") + "עכשיו אפשר לפתור לבד, לבקש רמז או להציג פתרון.");
    }
}
