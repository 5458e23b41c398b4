/*
 * Draws an editable 9x9 sudoku grid and turns mouse clicks and keystrokes into edits of one
 * selected cell. Cell data lives in parallel 81-entry arrays indexed row by row: Given holds fixed
 * clues, Val the player's entries, and Wrong and Hinted are flags that only change colours. Put is
 * the only edit path that raises Changed; Load replaces the whole puzzle, and callers may also
 * write Val, Wrong and Hinted directly and then call Invalidate themselves.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

/// <summary>לוח סודוקו להקלדה עם הדגשת ריבוע ושורה/עמודה.</summary>
class SudokuBoard : Control
{
    public int[] Given = new int[81];      // 0 = להקלדה
    public int[] Val = new int[81];
    /// <summary>
    /// Stored by reference and may be null when no solution is known; the board itself never reads
    /// it.
    /// </summary>
    public int[] Sol;
    public bool[] Wrong = new bool[81], Hinted = new bool[81];
    public bool ReadOnly;
    /// <summary>
    /// Index of the selected cell as row*9+column, or -1 for none.
    /// </summary>
    public int Sel = -1;
    public event Action Changed;

    public SudokuBoard()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                 ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.OptimizedDoubleBuffer, true);
        TabStop = true;
        RightToLeft = RightToLeft.No;   // לוח מספרים - משמאל לימין
        BackColor = Color.White;
    }

    /// <summary>
    /// Pixel size of one cell, leaving 8 pixels of margin and never below 16. Example: a 458x500
    /// control gives (458-8)/9 = 50.
    /// </summary>
    int Cell { get { return Math.Max(16, (Math.Min(Width, Height) - 8) / 9); } }
    /// <summary>
    /// Top-left corner that centres the 9*Cell square inside the control.
    /// </summary>
    Point Origin { get { int s = Cell * 9; return new Point((Width - s) / 2, (Height - s) / 2); } }

    /// <summary>הערך הנוכחי (נתון או שהוקלד)</summary>
    public int At(int i) { return Given[i] != 0 ? Given[i] : Val[i]; }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
        int c = Cell;
        var o = Origin;
        int selNum = Sel >= 0 ? At(Sel) : 0;
        using (var bigFont = new Font("Segoe UI", c * 0.5f, FontStyle.Bold, GraphicsUnit.Pixel))
        using (var smallFont = new Font("Segoe UI", c * 0.5f, FontStyle.Regular, GraphicsUnit.Pixel))
        {
            var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            for (int i = 0; i < 81; i++)
            {
                int r = i / 9, col = i % 9;
                var rc = new Rectangle(o.X + col * c, o.Y + r * c, c, c);
                // Sel/27 is the selected cell's band of three rows and Sel%9/3 its stack of three
                // columns, so this marks the selected row, column and box. Example: Sel=40 gives
                // row 4, column 4 and the centre box.
                bool line = Sel >= 0 && (r == Sel / 9 || col == Sel % 9 || (r / 3 == Sel / 27 && col / 3 == Sel % 9 / 3));
                // Later assignments win: checkerboard box shading, then the row/column/box
                // highlight, then cells sharing the selected number, then the selected cell
                // itself.
                Color back = (r / 3 + col / 3) % 2 == 1 ? Brand.Cream : Color.White;
                if (line) { back = Brand.Blue50; }
                if (selNum != 0 && At(i) == selNum) { back = Brand.Blue100; }
                if (i == Sel) { back = Color.FromArgb(255, 214, 190); }
                using (var b = new SolidBrush(back)) { g.FillRectangle(b, rc); }
                int v = At(i);
                if (v == 0) { continue; }
                // Clues are ink and bold; entered values are red if flagged wrong, else green if
                // hinted, else blue.
                Color fore = Given[i] != 0 ? Brand.Ink : Wrong[i] ? Color.FromArgb(208, 48, 48)
                           : Hinted[i] ? Brand.Green : Brand.Blue;
                using (var fb = new SolidBrush(fore))
                    g.DrawString(v.ToString(), Given[i] != 0 ? bigFont : smallFont, fb, rc, sf);
            }
            using (var thin = new Pen(Color.FromArgb(180, 190, 204)))
            using (var thick = new Pen(Brand.Ink, 3))
            {
                for (int i = 0; i <= 9; i++)
                {
                    var p = i % 3 == 0 ? thick : thin;
                    g.DrawLine(p, o.X + i * c, o.Y, o.X + i * c, o.Y + 9 * c);
                    g.DrawLine(p, o.X, o.Y + i * c, o.X + 9 * c, o.Y + i * c);
                }
                if (Focused && Sel >= 0)
                {
                    using (var sp = new Pen(Brand.Coral, 3))
                        g.DrawRectangle(sp, o.X + (Sel % 9) * c + 2, o.Y + (Sel / 9) * c + 2, c - 4, c - 4);
                }
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        Focus();
        int c = Cell; var o = Origin;
        // Clicks left of or above the grid give negative offsets that integer division truncates
        // toward zero, so the explicit >= checks are what reject them.
        int col = (e.X - o.X) / c, r = (e.Y - o.Y) / c;
        if (e.X >= o.X && e.Y >= o.Y && r < 9 && col < 9) { Sel = r * 9 + col; Invalidate(); }
    }
    protected override void OnGotFocus(EventArgs e)
    {
        // Focusing with nothing selected starts at the centre cell, so keys always have a target.
        if (Sel < 0) { Sel = 40; }
        Invalidate(); base.OnGotFocus(e);
    }
    protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

    protected override bool IsInputKey(Keys k)
    {
        // Arrow keys are claimed here because otherwise the form uses them to move focus instead
        // of delivering them to OnKeyDown.
        if (k == Keys.Up || k == Keys.Down || k == Keys.Left || k == Keys.Right) { return true; }
        return base.IsInputKey(k);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (Sel < 0) { Sel = 40; }
        switch (e.KeyCode)
        {
            // Adding 72 modulo 81 moves up one row and wraps the top row to the bottom: Sel=4
            // becomes 76. Down wraps the same way.
            case Keys.Up: Sel = (Sel + 72) % 81; break;
            case Keys.Down: Sel = (Sel + 9) % 81; break;
            // Left and Right wrap within the same row: Sel=9 with Left becomes 17.
            case Keys.Left: Sel = Sel / 9 * 9 + ((Sel % 9) + 8) % 9; break;
            case Keys.Right: Sel = Sel / 9 * 9 + ((Sel % 9) + 1) % 9; break;
            case Keys.Back: case Keys.Delete: case Keys.D0: case Keys.NumPad0: Put(0); break;
            default:
                int d = e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D9 ? e.KeyCode - Keys.D0
                      : e.KeyCode >= Keys.NumPad1 && e.KeyCode <= Keys.NumPad9 ? e.KeyCode - Keys.NumPad0 : 0;
                // Non-digit keys go to the base handler and are left unhandled, with no repaint.
                if (d > 0) { Put(d); } else { base.OnKeyDown(e); return; }
                break;
        }
        e.Handled = true; Invalidate();
    }

    /// <summary>מציב ערך בתא הנבחר (0 = מחיקה)</summary>
    public void Put(int d)
    {
        // Clue cells and read-only boards ignore edits; an accepted edit clears that cell's Wrong
        // and Hinted flags.
        if (ReadOnly || Sel < 0 || Given[Sel] != 0) { return; }
        Val[Sel] = d; Wrong[Sel] = false; Hinted[Sel] = false;
        Invalidate(); if (Changed != null) { Changed(); }
    }

    public void Load(int[] given, int[] sol)
    {
        // The clues are cloned, so later changes to the caller's array do not reach the board,
        // while the solution array is shared. Entries and both flag arrays are reset, and Changed
        // is not raised.
        Given = (int[])given.Clone(); Sol = sol;
        Val = new int[81]; Wrong = new bool[81]; Hinted = new bool[81];
        Invalidate();
    }
}
