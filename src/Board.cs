/*
 * Draws a nonogram board and lets the player edit it with the mouse. Set must run first: it keeps
 * the given arrays by reference, sizes the cells so the grid and its clue margins fit the panel,
 * and centers the grid. OnPaint draws row clues to the left, column clues above, each cell from
 * the user array, and thick lines every fifth cell. A mouse press picks one value and a drag
 * writes it into user across cells. Locked cells are skipped, and Changed is raised on release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Double buffering makes repaints draw off-screen first, so a full repaint after each click does
/// not flicker.
/// </summary>
internal class DoubleBufferedPanel : Panel {
    public DoubleBufferedPanel() { DoubleBuffered = true; }
}

internal class Board : Panel {
    /// <summary>
    /// Raised once per press, drag and release that began on an editable cell, not once per changed
    /// cell.
    /// </summary>
    public event Action Changed;

    int H, W;
    List<int>[] rows, cols;
    /// <summary>
    /// Cell states: 0 empty, 1 filled, 2 marked. OnPaint and the mouse handlers read and write this
    /// same array, so the caller sees every edit.
    /// </summary>
    int[,] user;
    /// <summary>
    /// A value of -1 leaves a cell free; any value of 0 or more locks it against editing. A null
    /// array locks nothing.
    /// </summary>
    int[,] given;
    bool[,] bad;
    int cell, left, top;
    /// <summary>
    /// Holds the value being painted by the current drag; -1 means no drag is active.
    /// </summary>
    int dragVal = -1;

    public Board() { DoubleBuffered = true; BackColor = Color.White; }

    public void Set(int h, int w, List<int>[] r, List<int>[] c, int[,] u, bool[,] b, int[,] gv) {
        H = h; W = w; rows = r; cols = c; user = u; bad = b; given = gv;
        int mx = rows.Max(l => Math.Max(1, l.Count));
        int my = cols.Max(l => Math.Max(1, l.Count));
        // Each clue number takes 0.7 of a cell in the margin. For example, a panel 410 wide with
        // W=10 and at most 3 row clues gives 400 / (10 + 2.1) ≈ 33 from the width; the smaller of
        // the width and height results wins.
        cell = (int)Math.Min((Width - 10) / (W + mx * 0.7f), (Height - 10) / (H + my * 0.7f));
        // Cell size is clamped to 8–60 pixels, so very small panels may clip the board.
        cell = Math.Max(8, Math.Min(cell, 60));
        left = (int)(mx * cell * 0.7f) + 5;
        top = (int)(my * cell * 0.7f) + 5;
        // ממרכזים את הלוח במקום שנשאר בפאנל.
        left += Math.Max(0, (Width - left - W * cell) / 2);
        top += Math.Max(0, (Height - top - H * cell) / 2);
        Invalidate();
    }

    bool Locked(int r, int c) { return given != null && given[r, c] >= 0; }

    protected override void OnPaint(PaintEventArgs e) {
        if (rows == null) return;
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        using (var font = new Font("Segoe UI", Math.Max(7, cell * 0.38f), FontStyle.Bold))
        using (var blue = new SolidBrush(Brand.Blue))
        using (var blue50 = new SolidBrush(Brand.Blue50))
        using (var dark = new SolidBrush(Brand.Ink))
        using (var penLine = new Pen(Brand.Ink, 2)) {
            // רמזים
            for (int r = 0; r < H; r++) {
                // DefaultIfEmpty(0) makes a row with no filled cells show a single "0" rather than
                // nothing.
                string s = string.Join("  ", rows[r].DefaultIfEmpty(0));
                var sz = g.MeasureString(s, font);
                g.DrawString(s, font, Brushes.Black, left - sz.Width - 4, top + r * cell + (cell - sz.Height) / 2);
            }
            for (int c = 0; c < W; c++) {
                var clue = cols[c].DefaultIfEmpty(0).ToList();
                for (int i = 0; i < clue.Count; i++) {
                    string s = clue[i].ToString();
                    var sz = g.MeasureString(s, font);
                    // Numbers stack upward from the grid: the last clue sits 0.7 cell above the
                    // top edge and each earlier one another 0.7 cell higher.
                    g.DrawString(s, font, Brushes.Black, left + c * cell + (cell - sz.Width) / 2, top - (clue.Count - i) * cell * 0.7f);
                }
            }
            // משבצות: כחול לגלויות, אדום לטעויות, ושורות זוגיות ריקות בגוון בהיר
            for (int r = 0; r < H; r++)
                for (int c = 0; c < W; c++) {
                    var rc = new Rectangle(left + c * cell, top + r * cell, cell, cell);
                    if (r % 2 == 0 && user[r, c] == 0) g.FillRectangle(blue50, rc);
                    if (user[r, c] == 1)
                        g.FillRectangle(bad != null && bad[r, c] ? Brushes.DarkRed : (Locked(r, c) ? blue : dark), rc);
                    if (user[r, c] == 2) {
                        // A locked marked cell shows a small dot instead of the gray X used for
                        // player marks.
                        if (Locked(r, c)) {
                            int m = Math.Max(3, cell / 5);
                            g.FillEllipse(blue, rc.Left + (cell - m) / 2, rc.Top + (cell - m) / 2, m, m);
                        } else {
                            using (var x = new Pen(bad != null && bad[r, c] ? Color.Red : Color.Gray, 2)) {
                                g.DrawLine(x, rc.Left + cell / 4, rc.Top + cell / 4, rc.Right - cell / 4, rc.Bottom - cell / 4);
                                g.DrawLine(x, rc.Right - cell / 4, rc.Top + cell / 4, rc.Left + cell / 4, rc.Bottom - cell / 4);
                            }
                        }
                    }
                    g.DrawRectangle(Pens.Silver, rc);
                }
            // קו עבה בין חמישיות
            for (int c = 0; c <= W; c += 5) g.DrawLine(penLine, left + c * cell, top, left + c * cell, top + H * cell);
            for (int r = 0; r <= H; r += 5) g.DrawLine(penLine, left, top + r * cell, left + W * cell, top + r * cell);
            g.DrawRectangle(penLine, left, top, W * cell, H * cell);
        }
    }

    /// <summary>
    /// Integer division truncates toward zero, so a point up to one cell left of or above the grid
    /// would still give column or row 0. The explicit &gt;= checks reject those points.
    /// </summary>
    bool Hit(Point p, out int r, out int c) {
        c = (p.X - left) / cell; r = (p.Y - top) / cell;
        return p.X >= left && p.Y >= top && r < H && c < W;
    }

    protected override void OnMouseDown(MouseEventArgs e) {
        int r, c;
        if (rows == null || !Hit(e.Location, out r, out c) || Locked(r, c)) return;
        int v = e.Button == MouseButtons.Right ? 2 : 1;
        // Pressing with the same button on a cell that already holds that value starts an erase
        // drag (0) instead.
        dragVal = user[r, c] == v ? 0 : v;
        Apply(r, c);
    }
    protected override void OnMouseMove(MouseEventArgs e) {
        int r, c;
        // Locked cells and unchanged cells are filtered inside Apply, so dragging over them does
        // nothing.
        if (dragVal >= 0 && e.Button != MouseButtons.None && Hit(e.Location, out r, out c)) Apply(r, c);
    }
    protected override void OnMouseUp(MouseEventArgs e) {
        if (dragVal < 0) return;
        dragVal = -1;
        if (Changed != null) Changed();
    }
    /// <summary>
    /// Resizing reruns the layout with the same arrays, so cell size and centering follow the
    /// panel.
    /// </summary>
    protected override void OnResize(EventArgs e) { base.OnResize(e); if (rows != null) Set(H, W, rows, cols, user, bad, given); }

    void Apply(int r, int c) {
        if (Locked(r, c) || user[r, c] == dragVal) return;
        user[r, c] = dragVal;
        // Any edit drops the whole error array, so all red highlighting disappears until Set
        // supplies a new one.
        bad = null;
        Invalidate();
    }
}
