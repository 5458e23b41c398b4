using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>מה שמשותף למסכי שחור ופתור: רשימת המאגרים, הגדלים ותמונות קטנות.</summary>
internal static class NonoUi
{
    const string RandomShapes = "צורות אקראיות";

    /// <summary>Names for NonoEngine.Sizes, in that order.</summary>
    public static readonly string[] Levels = { "קטן — 5 על 5", "רגיל — 10 על 10", "גדול — 15 על 15", "ענק — 20 על 20" };

    /// <summary>
    /// The random shapes entry, then one entry per collection; keeps the entry chosen before when
    /// it is still there.
    /// </summary>
    public static void FillSources(ComboBox source, List<Picture> lib)
    {
        string keep = source.SelectedItem as string;
        source.Items.Clear();
        source.Items.Add(RandomShapes);
        foreach (string cat in Library.Categories(lib)) source.Items.Add(cat);
        source.SelectedIndex = keep == null ? 0 : Math.Max(0, source.Items.IndexOf(keep));
    }

    /// <summary>Null for the random shapes entry, else the entry's category.</summary>
    public static string CatOf(string entry) { return entry == null || entry == RandomShapes ? null : entry; }

    /// <summary>A size x size picture of the grid, black cells on white, centred.</summary>
    public static Image Thumb(bool[,] grid, int size)
    {
        int h = grid.GetLength(0), w = grid.GetLength(1);
        float cell = (float)size / Math.Max(h, w);
        float x0 = (size - cell * w) / 2, y0 = (size - cell * h) / 2;
        var bmp = new Bitmap(size, size);
        using (var g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.White);
            for (int r = 0; r < h; r++)
                for (int c = 0; c < w; c++)
                    if (grid[r, c]) g.FillRectangle(Brushes.Black, x0 + c * cell, y0 + r * cell, cell, cell);
        }
        return bmp;
    }
}
