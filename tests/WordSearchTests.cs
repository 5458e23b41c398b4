/*
 * Covers word-search generation, word parsing and cleaning, saved word lists, printing, and the
 * online window's embedded resources. Words mixes a comma and a semicolon, a two-word entry, a
 * one-letter word and a pointed copy of the first word. One list therefore exercises parsing,
 * cleaning and the generator's notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class WordSearchTests
{
    static readonly List<string> Words = WordSearchEngine.ParseWords("סביבון\nסופגנייה, לביבה;חנוכייה\nפך שמן\nמכבים\nא\nסְבִיבוֹן");

    [Fact]
    public void GenerateEveryWordOnce()
    {
        // A fixed seed makes the grid the same on every run.
        var r = WordSearchEngine.Generate(Words, 0, 2, new Random(7));
        Assert.NotNull(r.Grid);
        // Placed words are cleaned, so the space in the two-word entry is gone, and they keep list
        // order. The one-letter word and the pointed duplicate are left out and reported in Notes.
        Assert.Equal(new[] { "סביבון", "סופגנייה", "לביבה", "חנוכייה", "פךשמן", "מכבים" }, r.Placed.Select(p => p.Word));
        Assert.Null(WordSearchEngine.Extra(r.Grid, r.Placed));
        // Each placed word is found in the grid exactly once.
        Assert.All(r.Placed, p => Assert.Single(WordSearchEngine.Find(r.Grid, p.Word)));
        Assert.Contains("\"א\" קצרה מדי ולא נכנסה.", r.Notes);
        Assert.Contains("\"סְבִיבוֹן\" כתובה פעמיים ברשימה, נכנסה פעם אחת.", r.Notes);
    }

    [Fact]
    public void SavedListLoadsAgain()
    {
        new WordList { Title = "חגים/חנוכה", Words = "סביבון\r\nנס גדול", Level = 2, Size = 12 }.Save("חגים/חנוכה");
        // "/" can't be in a file name, so the list is named by its file.
        Assert.Contains("חגים_חנוכה", WordList.Names());
        var w = WordList.Load("חגים_חנוכה");
        Assert.Equal("חגים/חנוכה", w.Title);
        Assert.Equal(new[] { "סביבון", "נס גדול" }, WordSearchEngine.ParseWords(w.Words));
        Assert.Equal(2, w.Level);
        Assert.Equal(12, w.Size);
    }

    [Fact]
    public void PrintPagesAndSolutions()
    {
        var items = Enumerable.Range(0, 3).Select(i => WordSearchEngine.Generate(Words, 0, 1, new Random(i))).ToList();
        // Three puzzles at two a page give two pages plus one page of solutions, with each puzzle
        // in its own half-page block. The word list prints entries with their spaces.
        string two = WordSearchPrint.Html(items, "חנוכה", true, true, null, 2);
        // Two to a page, then one page of up to four solutions.
        Assert.Equal(3, SudokuTests.Count(two, "<div class='page'>"));
        Assert.Equal(3, SudokuTests.Count(two, "<div class='half'>"));
        Assert.Contains("<div>פך שמן</div>", two);
        // Any other per-page count prints one a page.
        Assert.Equal(3, SudokuTests.Count(WordSearchPrint.Html(items, "חנוכה", false, true, null, 3), "<div class='page'>"));
    }

    [Fact]
    public void CleanAndParse()
    {
        Assert.Equal("שלום", WordSearchEngine.Clean("שָׁלוֹם"));
        Assert.Equal("ביתהמקדש", WordSearchEngine.Clean("בית-המקדש 2"));
        // Commas, semicolons and line breaks split the words. Surrounding spaces and empty lines
        // are dropped, while inner spaces stay.
        Assert.Equal(new[] { "א", "בית המקדש", "ג", "ד" }, WordSearchEngine.ParseWords("א,  בית המקדש ;ג\r\n\r\nד"));
    }

    [Fact]
    public void OnlineWindowResources()
    {
        var names = typeof(WebForm).Assembly.GetManifestResourceNames();
        Assert.Contains("web/index.html", names);
        Assert.Contains("pictures.txt", names);
        // The window serves the page for its folder address, and the pictures by name.
        var page = (byte[])typeof(WebForm).GetMethod("Resource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { "/games/online/" });
        Assert.Contains("store-list", System.Text.Encoding.UTF8.GetString(page));
    }
}
