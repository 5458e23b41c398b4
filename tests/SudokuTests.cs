/*
 * Tests sudoku play, checks on typed puzzles, and printing. Type fills a board through its public
 * Sel and Put. Paper and PaperSolution are a puzzle and its solution. Count counts the occurrences
 * of a marker in generated HTML and is also used by the other print tests.
 */
using System.Linq;
using Xunit;

public class SudokuTests
{
    const string Paper = "530070000600195000098000060800060003400803001700020006060000280000419005000080079";
    const string PaperSolution = "534678912672195348198342567859761423426853791713924856961537284287419635345286179";

    static void Type(SudokuBoard b, string digits)
    {
        // Each character minus '0' gives the digit to put. The string must have 81 characters, one
        // for each cell in row order.
        for (int i = 0; i < 81; i++) { b.Sel = i; b.Put(digits[i] - '0'); }
    }

    [Fact]
    public void PlayNewBoardAndTypedPuzzle()
    {
        var status = H.Status();
        var page = new SudokuPlayPage();
        var board = H.Get<SudokuBoard>(page, "board");
        // Medium, the page's default level, gives 32 digits with exactly one solution.
        Assert.Equal(32, board.Given.Count(v => v != 0));
        Assert.Equal(1, SudokuEngine.SolutionCount(board.Given, 2));
        Assert.Equal(board.Sol, SudokuEngine.Solve(board.Given));

        // Blank clears the board before typing, and SolveTyped then keeps the typed digits as the
        // givens.
        H.Call(page, "Blank");
        Type(board, Paper);
        H.Call(page, "SolveTyped");
        Assert.Equal(PaperSolution, string.Concat(board.Sol));
        Assert.Equal(Paper, string.Concat(board.Given));
        Assert.Contains("פתרון אחד", status.Text);
    }

    [Fact]
    public void TypedPuzzleRefused()
    {
        var status = H.Status();
        var page = new SudokuPlayPage();
        var board = H.Get<SudokuBoard>(page, "board");
        H.Call(page, "Blank");
        // A second 5 in the first row.
        Type(board, "53007000" + "5" + Paper.Substring(9));
        H.Call(page, "SolveTyped");
        Assert.Null(board.Sol);
        Assert.Contains("חוזר פעמיים", status.Text);

        H.Call(page, "Blank");
        // The first four rows of Paper hold 13 digits, fewer than 17.
        Type(board, Paper.Substring(0, 36).PadRight(81, '0'));
        H.Call(page, "SolveTyped");
        Assert.Null(board.Sol);
        Assert.Contains("לפחות 17", status.Text);
    }

    [Fact]
    public void PrintPagesAndSolutions()
    {
        int n = 10;
        var ps = new int[n][];
        var ss = new int[n][];
        for (int i = 0; i < n; i++) ps[i] = SudokuEngine.Generate(0, out ss[i]);
        string html = SudokuPrint.Html(ps, ss, "קל", true, 4);
        // 3 pages of 4, and one page of up to 12 solutions.
        Assert.Equal(4, Count(html, "<div class='page'>"));
        Assert.Equal(n, Count(html, "<div class='cap'>לוח "));
        Assert.Equal(n, Count(html, "<div class='cap'>פתרון "));
        Assert.Equal(2, Count(SudokuPrint.Html(ps, ss, "קל", false, 6), "<div class='page'>"));
    }

    [Fact]
    public void PerPageFallbacks()
    {
        // A per-page count outside a printer's supported set falls back: 5 becomes 4 for sudoku,
        // and 3 becomes 1 for nonograms.
        Assert.Equal(4, SudokuPrint.Fix(5));
        Assert.Equal(6, SudokuPrint.Fix(6));
        Assert.Equal(1, NonogramPrint.Fix(3));
        Assert.Equal(2, NonogramPrint.Fix(2));
    }

    internal static int Count(string s, string part)
    {
        int n = 0;
        // Searching again from i + 1 also counts matches that overlap.
        for (int i = s.IndexOf(part); i >= 0; i = s.IndexOf(part, i + 1)) n++;
        return n;
    }
}
