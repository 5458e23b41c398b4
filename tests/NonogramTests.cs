/*
 * Exercises the nonogram page, print output, picture library, image import, line solver and
 * picture text format. It uses public members where they exist and reaches private fields and
 * handlers through H. The play test keeps one page and one status label for all its steps, and
 * reads fields again after keys that rebuild the board. The save test creates and deletes its own
 * collection file, and TwoWays is shared by the print and solver tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class NonogramTests
{
    // Two ways to fill the top-left corner: the clues alone can't tell them apart.
    static readonly Picture TwoWays = Picture.FromRows("שתי דרכים", "בדיקה", "#..", ".#.", "...", "###");

    [Fact]
    public void PlayBuiltInPicture()
    {
        var status = H.Status();
        var page = new NonoPlayPage { Size = new Size(1000, 700) };
        var board = page.Controls.OfType<Board>().Single();

        // A random 10 x 10 shape starts with no given cells.
        Assert.Equal(10, H.Get<bool[,]>(page, "sol").GetLength(0));
        // In given, -1 marks a cell that has no given value.
        Assert.All(H.Get<int[,]>(page, "given").Cast<int>(), v => Assert.Equal(-1, v));

        H.Get<ComboBox>(page, "source").SelectedItem = "חנוכה";
        var pics = H.Get<List<Picture>>(page, "pics");
        // Givens reports its count through n, and the first picture in the collection with at
        // least one given is chosen for play.
        int withGivens = pics.FindIndex(p => { NonoEngine.Givens(p.Grid, out int n); return n > 0; });
        Assert.True(withGivens >= 0, "a built-in picture needs given cells");
        H.Get<ComboBox>(page, "picture").SelectedIndex = withGivens;
        page.Key(Keys.F2);
        var sol = H.Get<bool[,]>(page, "sol");
        var user = H.Get<int[,]>(page, "user");
        var given = H.Get<int[,]>(page, "given");
        // The page plays the picture's own grid object, not a copy of it.
        Assert.Same(pics[withGivens].Grid, sol);

        // A given cell shows its value and a click leaves it.
        var cells = Enumerable.Range(0, sol.Length).Select(i => (r: i / sol.GetLength(1), c: i % sol.GetLength(1))).ToList();
        // cells lists every position row by row, so with 15 columns index 17 is (1, 2). The first
        // position that has a given value is picked.
        var (gr, gc) = cells.First(p => given[p.r, p.c] >= 0);
        int shown = user[gr, gc];
        // In user, 1 shows a black cell and 2 a marked white one, so a given 0 is displayed as 2.
        Assert.Equal(given[gr, gc] == 1 ? 1 : 2, shown);
        H.Click(board, gr, gc);
        Assert.Equal(shown, user[gr, gc]);

        // A cell filled where the picture is white is marked by the check.
        var (wr, wc) = cells.First(p => given[p.r, p.c] < 0 && !sol[p.r, p.c]);
        // This is a white cell with no given value, and a left click sets it to 1.
        H.Click(board, wr, wc);
        Assert.Equal(1, user[wr, wc]);
        page.Key(Keys.F4);
        // F4 flags the wrong cell in the board's bad array, and the status line counts one error.
        Assert.True(H.Get<bool[,]>(board, "bad")[wr, wc]);
        Assert.Contains("טעויות: 1", status.Text);

        // Clicking it again clears it; filling every black cell solves the picture.
        H.Click(board, wr, wc);
        // Cells already at 1 are skipped because a second click clears them. The last fill brings
        // up the status message checked next.
        foreach (var (r, c) in cells.Where(p => sol[p.r, p.c] && user[p.r, p.c] != 1)) H.Click(board, r, c);
        Assert.Contains("כל הכבוד", status.Text);

        // Show solution on a fresh board fills every cell.
        page.Key(Keys.F2);
        page.Key(Keys.F5);
        // The array is read again instead of reusing the earlier one, because F2 and F5 may put
        // new arrays in place.
        user = H.Get<int[,]>(page, "user");
        Assert.All(cells, p => Assert.Equal(sol[p.r, p.c] ? 1 : 2, user[p.r, p.c]));
    }

    [Fact]
    public void PrintCollectionWithGivensAndSolutions()
    {
        var lib = Library.All();
        // With a level argument of 0 the filter returns the whole collection. The two checks below
        // show that 2 returns the same pictures and 1 returns none.
        var hanukkah = Library.Filter(lib, "חנוכה", 0);
        Assert.NotEmpty(hanukkah);
        // Every built-in picture is 11 to 15 cells a side: level 1, not level 0.
        Assert.Equal(hanukkah.Count, Library.Filter(lib, "חנוכה", 2).Count);
        Assert.Empty(Library.Filter(lib, "חנוכה", 1));

        var items = hanukkah.Concat(new[] { TwoWays })
            .Select(p => new NonogramPrint.Item { Grid = p.Grid, Name = p.Name, Givens = NonoEngine.Givens(p.Grid, out int n) }).ToList();
        string html = NonogramPrint.Html(items, true, "שחור ופתור", 4);
        // At four a page, 5 items give (5 + 3) / 4 = 2 puzzle pages, and the expected total adds
        // one page that holds all the solutions.
        int pages = (items.Count + 3) / 4;
        Assert.Equal(pages + 1, SudokuTests.Count(html, "<div class='page'>"));
        Assert.Contains("<td class='c t5 l5 g", html);
        Assert.Contains("משבצת אפורה", html);
        // There is one solution block for each item.
        Assert.Equal(items.Count, SudokuTests.Count(html, "<div class='sol'>"));
    }

    [Fact]
    public void CreateSavesIntoNewCollection()
    {
        string cat = "מאגר בדיקה";
        string file = Path.Combine(Library.Folder, cat + ".txt");
        // The collection file is removed before and after the test, so each run starts with no
        // such collection.
        File.Delete(file);
        Library.Save(new Picture { Name = "קו", Category = cat, Grid = Picture.FromRows("", "", "##...", ".....", "#####").Grid });
        Library.Save(new Picture { Name = "נקודה", Category = cat, Grid = Picture.FromRows("", "", "#....").Grid });
        // The same name again replaces the picture in its file.
        Library.Save(new Picture { Name = "קו", Category = cat, Grid = Picture.FromRows("", "", "###..", "#####").Grid });

        var lib = Library.All();
        Assert.Contains(cat, Library.Categories(lib));
        var mine = Library.Filter(lib, cat, 0);
        // Replacing a picture keeps its place, so the order still follows the first saves, and H
        // shows the replacement's two rows.
        Assert.Equal(new[] { "קו", "נקודה" }, mine.Select(p => p.Name));
        Assert.Equal(2, mine[0].H);
        File.Delete(file);
    }

    [Fact]
    public void CreateFromImage()
    {
        using (var bmp = new Bitmap(40, 20))
        {
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // The left half of the image, 20 of its 40 pixels across, is black.
                g.FillRectangle(Brushes.Black, 0, 0, 20, 20);
            }
            int t = Library.AutoThreshold(bmp);
            Assert.InRange(t, 10, 245);
            var grid = Library.FromImage(bmp, 10, t, false, 30);
            // Ten columns over a 40 x 20 image give 20 * 10 / 40 = 5 rows, and columns 0 to 4
            // cover the black half.
            Assert.Equal(5, grid.GetLength(0));
            Assert.Equal(10, grid.GetLength(1));
            for (int c = 0; c < 10; c++) Assert.Equal(c < 5, grid[2, c]);
            // With the fourth argument true the result is inverted, so a cell on the black side
            // reads false.
            Assert.False(Library.FromImage(bmp, 10, t, true, 30)[2, 0]);
            // The rows keep the image's proportion up to maxHeight.
            Assert.Equal(3, Library.FromImage(bmp, 10, t, false, 3).GetLength(0));
        }
    }

    [Fact]
    public void LineLogic()
    {
        NonoEngine.Clues(TwoWays.Grid, out var rows, out var cols);
        // Solve returns 1 for black, 0 for white and -1 where the clues leave a cell open.
        var sol = NonoEngine.Solve(rows, cols);
        // The full bottom row and the empty row above it are forced; the corner is not.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { sol[3, 0], sol[3, 1], sol[3, 2] });
        Assert.Equal(new[] { 0, 0, 0 }, new[] { sol[2, 0], sol[2, 1], sol[2, 2] });
        Assert.Equal(-1, sol[0, 0]);

        var given = NonoEngine.Givens(TwoWays.Grid, out int n);
        Assert.True(n > 0);
        // Adding the givens pins the corner, so every cell matches the picture.
        var unique = NonoEngine.Solve(rows, cols, given);
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 3; c++) Assert.Equal(TwoWays.Grid[r, c] ? 1 : 0, unique[r, c]);

        // A row of 3 whose columns are all empty can't be.
        Assert.Null(NonoEngine.Solve(new[] { new List<int> { 3 } }, new[] { new List<int>(), new List<int>(), new List<int>() }));
    }

    [Fact]
    public void PictureText()
    {
        // A leading byte-order mark is dropped, and "101" rows read the same as "#.#". A header
        // with no rows is skipped, and a header without "|" gets a default category. The second
        // argument is stored as File.
        var ps = Picture.ParseLines(new[] { "\uFEFFלב|צורות", "#.#", "101", "", "בודד|צורות", "", "עיגול", "01", "##" }, "f.txt");
        Assert.Equal(new[] { "לב", "עיגול" }, ps.Select(p => p.Name));
        Assert.Equal("צורות", ps[0].Category);
        Assert.Equal("שלי", ps[1].Category);
        Assert.Equal("f.txt", ps[0].File);
        Assert.Equal("לב|צורות\r\n#.#\r\n#.#\r\n", ps[0].ToText());
        // ToText ends its lines with \r\n, so splitting on '\n' leaves '\r' on each line, and the
        // grid still parses back the same.
        var back = Picture.ParseLines(ps[1].ToText().Split('\n'), null).Single();
        Assert.Equal(ps[1].Grid, back.Grid);
    }
}
