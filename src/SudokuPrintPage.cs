/*
 * Builds a settings page for printing sudoku booklets and the HTML that becomes the booklet. The
 * page reads level, count, boards per page and the solutions checkbox. Any change refreshes a
 * page-count estimate, and a level change also regenerates the preview board. Export generates
 * every puzzle with SudokuEngine inside the callback given to Brand.Export, then hands the arrays
 * to SudokuPrint.Html. Html lays out the puzzle pages in a CSS grid, followed by solution pages
 * holding twelve each. Level index 4 means mixed: the preview picks a random level, while export
 * cycles through levels 0 to 3 by board index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal class SudokuPrintPage : Page
{
	/// <summary>
	/// Index 4 is the mixed choice; Sample and Export both test for that index, so reordering or
	/// inserting entries would break that check.
	/// </summary>
	static readonly string[] Levels = { "קל", "בינוני", "קשה", "מומחה", "מעורב — מכל הרמות" };
	readonly SudokuBoard preview = new SudokuBoard { ReadOnly = true };
	readonly ComboBox level, perPage;
	readonly NumericUpDown count;
	readonly CheckBox withSol;
	readonly Label info;
	public SudokuPrintPage()
	{
		Title = "סודוקו · להדפיס משחקים";
		Subtitle = "חוברת לוחות בגודל A4, 1 עד 6 לוחות בדף (לבחירתכם), עם דף פתרונות";
		Welcome = "בוחרים רמה וכמות, ולוחצים \"צור קובץ להדפסה\".";
		Help =
				"להדפסת סודוקו:\n" +
				"1. בוחרים רמת קושי (או \"מעורב\").\n" +
				"2. בוחרים כמה לוחות (עד 500).\n" +
				"3. בוחרים כמה משחקים בעמוד: 1 (לוח גדול), 2, 4 (רגיל) או 6. הלוחות מוגדלים כך שימלאו את הדף.\n" +
				"4. מסמנים אם לצרף דפי פתרונות (12 פתרונות בדף).\n" +
				"5. \"צור קובץ להדפסה\" — בוחרים איפה לשמור, ונפתח קובץ PDF מוכן.\n\n" +
				"בראש כל דף יש את הלוגו והקישור לאתר. בצד שמאל רואים דוגמה ללוח ברמה שבחרתם.";
		var right = new Panel();
		var lbl = new Label { Dock = DockStyle.Top, Height = 34, Text = "דוגמה ללוח ברמה שבחרתם", ForeColor = Brand.Muted, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 11f) };
		preview.Dock = DockStyle.Fill;
		right.Controls.Add(preview);
		right.Controls.Add(lbl);
		var side = Layout(right, "בוחרים רמה וכמות, ומקבלים קובץ PDF מוכן להדפסה: 1, 2, 4 או 6 לוחות בכל דף A4 (לבחירתכם), ובסוף דפי פתרונות.");
		side.Head("מה להדפיס");
		level = side.Combo("רמת קושי:", Levels); level.SelectedIndex = 1;
		count = side.Num("כמה לוחות:", 1, 500, 20);
		perPage = side.PerPage("לוח אחד גדול", "לוחות", SudokuPrint.PerPageOptions, 4);
		withSol = side.Check("לצרף דפי פתרונות", true);
		info = side.Info(44);
		side.Btn("צור קובץ להדפסה", Export, true);
		side.Btn("דוגמה אחרת", Sample, false);
		side.Head("טוב לדעת");
		side.Note(
				"לכל לוח יש פתרון אחד בלבד.\n" +
				"קל: 40 מספרים נתונים, בינוני: 32, קשה: 27, מומחה: 24.\n" +
				"אם אין במחשב Edge או Chrome, נשמר דף שנפתח בדפדפן ומדפיסים ממנו.");
		level.SelectedIndexChanged += delegate { Sample(); Count(); };
		count.ValueChanged += delegate { Count(); };
		withSol.CheckedChanged += delegate { Count(); };
		perPage.SelectedIndexChanged += delegate { Count(); };
		// Runs once so the preview and the page estimate are filled before the user changes
		// anything.
		Sample(); Count();
	}
	void Count()
	{
		int n = (int)count.Value;
		int per = Side.PerPageValue(perPage);
		// Both page counts round up: 20 boards at 6 per page gives (20+5)/6 = 4 puzzle pages, and
		// with solutions (20+11)/12 = 2 solution pages, matching the twelve per page that Html
		// uses.
		info.Text = Ui.PagesInfo(n, "לוח אחד", "לוחות", (n + per - 1) / per, withSol.Checked ? (n + 11) / 12 : 0);
	}
	void Sample()
	{
		int[] sol;
		// Random.Next(4) yields 0 to 3, so the mixed choice previews one of the four real levels.
		int[] p = SudokuEngine.Generate(level.SelectedIndex == 4 ? new Random().Next(4) : level.SelectedIndex, out sol);
		preview.Load(p, sol);
	}
	void Export()
	{
		int n = (int)count.Value;
		int lv = level.SelectedIndex;
		int pp = Side.PerPageValue(perPage);
		// Mixed mode uses a shorter name than Levels[4] for the file title and page headers.
		string name = lv == 4 ? "מעורב" : Levels[lv];
		var file = Brand.Export("סודוקו " + name + " x" + n, delegate
		{
			var pz = new int[n][];
			var sl = new int[n][];
			for (int i = 0; i < n; i++)
			{
				Ui.Status("מייצר לוח " + (i + 1) + " מתוך " + n + "...");
				// Pumps pending window messages so the status text repaints between boards during
				// runs of up to 500.
				Application.DoEvents();
				// In mixed mode i % 4 cycles the levels, so 6 boards get levels 0, 1, 2, 3, 0, 1.
				pz[i] = SudokuEngine.Generate(lv == 4 ? i % 4 : lv, out sl[i]);
			}
			Ui.Status("שומר...");
			return SudokuPrint.Html(pz, sl, name, withSol.Checked, pp);
		});
		// A null result from Brand.Export is reported as cancelled.
		Ui.Status(file == null ? "בוטל." : n + " לוחות. " + file);
	}
}

internal static class SudokuPrint
{
	public static readonly int[] PerPageOptions = { 1, 2, 4, 6 };
	public static int Fix(int perPage)
	{
		// Any count other than 1, 2, 4 or 6 falls back to 4, which is also what Layout's default
		// branch handles.
		return Array.IndexOf(PerPageOptions, perPage) >= 0 ? perPage : 4;
	}
	public static void Layout(int perPage, out int cols, out int rows, out double cell, out string font)
	{
		switch (perPage)
		{
			// cell is each square's side in millimetres, used for the td width and height; font is
			// the digit size, written straight into the CSS.
			case 1: cols = 1; rows = 1; cell = 19.0; font = "11.8mm"; break;
			case 2: cols = 1; rows = 2; cell = 12.2; font = "7.6mm"; break;
			case 6: cols = 2; rows = 3; cell = 8.0; font = "5mm"; break;
			default: cols = 2; rows = 2; cell = 9.6; font = "17pt"; break;
		}
	}
	public static string Html(int[][] ps, int[][] ss, string lvName, bool withSolutions = true, int perPage = 4)
	{
		int n = ps.Length;
		perPage = Fix(perPage);
		int cols, rows;
		double cell;
		string font;
		Layout(perPage, out cols, out rows, out cell, out font);
		// Millimetre height shared among the grid rows: for 4 per page, 249 / 2 gives 124.5mm per
		// row. Solution pages split it into four rows of three, 62.25mm each.
		double wanted = 249;
		string cap = perPage == 1 ? "15pt" : (perPage == 6 ? "10pt" : "11pt");
		string extra =
				".grid{display:grid;grid-template-columns:repeat(" + cols + ",1fr);grid-auto-rows:" + Brand.F(wanted / rows) + "mm;align-items:center;justify-items:center}" +
				".grid.s{grid-template-columns:1fr 1fr 1fr;grid-auto-rows:" + Brand.F(wanted / 4) + "mm}" +
				".cap{font-size:" + cap + ";font-weight:700;color:#2A6AAB;margin-bottom:" + (perPage == 6 ? "1.5mm" : "2mm") + ";text-align:center}" +
				".s .cap{font-size:9pt;margin-bottom:1mm}" +
				"table.su{border-collapse:collapse;direction:ltr;table-layout:fixed;border:0.7mm solid #17263F}" +
				"table.su td{width:" + Brand.F(cell) + "mm;height:" + Brand.F(cell) + "mm;border:0.2mm solid #9aa6b8;" +
				"text-align:center;vertical-align:middle;font-size:" + font + ";font-weight:700;padding:0;color:#17263F}" +
				"table.su.sm td{width:" + Brand.F(5.8) + "mm;height:" + Brand.F(5.8) + "mm;font-size:9.5pt;font-weight:600}" +
				"table.su td.R{border-right:0.7mm solid #17263F}table.su td.B{border-bottom:0.7mm solid #17263F}" +
				"table.su td.a{background:#FFF8F1}" +
				"table.su td.e{color:#2A6AAB;font-weight:400}";
		var sb = new System.Text.StringBuilder(Brand.HtmlStart("סודוקו - PelmeRel מערכות ואוטומציה", extra));
		// Ceiling division; zero puzzles produce no pages.
		int pages = (n + perPage - 1) / perPage;
		for (int pg = 0; pg < pages; pg++)
		{
			sb.Append(Brand.PageStart("סודוקו", "רמת " + lvName + " · דף " + (pg + 1) + " מתוך " + pages));
			sb.Append("<div class='grid'>");
			for (int p = pg * perPage; p < Math.Min(n, pg * perPage + perPage); p++)
				sb.Append("<div><div class='cap'>לוח " + (p + 1) + "</div>").Append(Table(ps[p], null, false)).Append("</div>");
			sb.Append("</div>");
			sb.Append("</div></div>");
		}
		int sPages = withSolutions ? (n + 11) / 12 : 0;
		for (int pg = 0; pg < sPages; pg++)
		{
			// The page number appears only when there is more than one solution page.
			sb.Append(Brand.PageStart("פתרונות", "סודוקו רמת " + lvName + (sPages > 1 ? " · דף " + (pg + 1) + " מתוך " + sPages : "")));
			sb.Append("<div class='grid s'>");
			for (int p = pg * 12; p < Math.Min(n, pg * 12 + 12); p++)
				sb.Append("<div><div class='cap'>פתרון " + (p + 1) + "</div>").Append(Table(ss[p], ps[p], true)).Append("</div>");
			sb.Append("</div>");
			sb.Append("</div></div>");
		}
		return sb.Append(Brand.HtmlEnd()).ToString();
	}
	/// <summary>
	/// g holds 81 values in row-major order, with 0 meaning blank; puzzle is null for puzzle pages
	/// and is only used to mark cells the solver filled in.
	/// </summary>
	static string Table(int[] g, int[] puzzle, bool small)
	{
		var s = new System.Text.StringBuilder(small ? "<table class='su sm'>" : "<table class='su'>");
		for (int r = 0; r < 9; r++)
		{
			s.Append("<tr>");
			for (int c = 0; c < 9; c++)
			{
				int i = r * 9 + c;
				var cl = new System.Text.StringBuilder();
				// Thick right borders follow columns 2 and 5, and thick bottom borders follow rows
				// 2 and 5; the last column and row rely on the table's own border.
				if (c % 3 == 2 && c < 8) cl.Append("R ");
				if (r % 3 == 2 && r < 8) cl.Append("B ");
				// Shades alternate 3x3 boxes: box row 0, box column 1 sums to 1 and gets class a,
				// while box row 1, box column 1 sums to 2 and stays plain.
				if ((r / 3 + c / 3) % 2 == 1) cl.Append("a ");
				if (puzzle != null && puzzle[i] == 0) cl.Append("e");
				s.Append("<td class='" + cl.ToString().Trim() + "'>" + (g[i] == 0 ? "" : g[i].ToString()) + "</td>");
			}
			s.Append("</tr>");
		}
		return s.Append("</table>").ToString();
	}
}
