using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

// the online play games, in the built-in browser (the site's own code, served inside the program)
internal class WebForm : Form
{
	const string Host = "https://games.pelmerel.local/";
	internal const string SiteGames = "https://games-site.example/games/online/";

	readonly Microsoft.Web.WebView2.WinForms.WebView2 web = new Microsoft.Web.WebView2.WinForms.WebView2 { Dock = DockStyle.Fill };
	public WebForm()
	{
		Text = "משחקים להדפסה - PelmeRel מערכות ואוטומציה";
		// everything on screen is left to right: the list, the game, and how it is typed in
		RightToLeft = RightToLeft.No;
		MinimumSize = new System.Drawing.Size(1000, 680);
		Size = new System.Drawing.Size(1360, 860);
		StartPosition = FormStartPosition.CenterScreen;
		WindowState = FormWindowState.Maximized;
		BackColor = System.Drawing.Color.White;
		// A failure while building the icon only leaves the default form icon.
		try
		{
			if (Brand.Logo != null)
				using (var small = new System.Drawing.Bitmap(Brand.Logo, 64, 34))
				using (var bmp = new System.Drawing.Bitmap(64, 64))
				{
					using (var g = System.Drawing.Graphics.FromImage(bmp))
					{
						g.Clear(System.Drawing.Color.Transparent);
						// The 64x34 logo sits centred on a square 64x64 icon: (64-34)/2 = 15 from
						// the top.
						g.DrawImage(small, 0, 15);
					}
					// The form keeps a copy that owns its handle, so the one made here is freed.
					IntPtr h = bmp.GetHicon();
					Icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(h).Clone();
					DestroyIcon(h);
				}
		}
		catch { }
		Controls.Add(web);
	}
	[DllImport("user32.dll")] static extern bool DestroyIcon(IntPtr h);
	static string DataDir { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelmeRel", "Games"); } }
	public async Task<bool> Init()
	{
		try
		{
			Directory.CreateDirectory(DataDir);
			// the browser part runs from one DLL; next to the program if it is there, otherwise beside the data
			try
			{
				// Picks the loader folder that matches the running process, not the machine.
				string arch = Environment.Is64BitProcess ? (RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "win-arm64" : "win-x64") : "win-x86";
				string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes", arch, "native");
				if (!File.Exists(Path.Combine(dir, "WebView2Loader.dll")))
				{
					dir = Path.Combine(DataDir, "native", arch);
					Directory.CreateDirectory(dir);
					using (var st = typeof(WebForm).Assembly.GetManifestResourceStream("native/" + arch + "/WebView2Loader.dll"))
						if (st != null)
						{
							byte[] b = Read(st);
							string f = Path.Combine(dir, "WebView2Loader.dll");
							// Rewritten only when missing or a different size, so it isn't written
							// again on every start.
							if (!File.Exists(f) || new FileInfo(f).Length != b.Length) File.WriteAllBytes(f, b);
						}
				}
				// The loader folder must be set before the environment is created below, or it is
				// ignored.
				if (File.Exists(Path.Combine(dir, "WebView2Loader.dll"))) CoreWebView2Environment.SetLoaderDllFolderPath(dir);
			}
			catch { }
			// Keeps the browser profile under the program's own data folder instead of beside the
			// program.
			var env = await CoreWebView2Environment.CreateAsync(null, Path.Combine(DataDir, "WebView2"), null);
			await web.EnsureCoreWebView2Async(env);
			var cw = web.CoreWebView2;
			var settings = cw.Settings;
			settings.AreDevToolsEnabled = false;
			settings.IsStatusBarEnabled = false;
			settings.AreDefaultContextMenusEnabled = true;

			// Only requests to the program's own host are answered from the bundled files; other
			// hosts go through the navigation check below.
			cw.AddWebResourceRequestedFilter(Host + "*", CoreWebView2WebResourceContext.All);
			cw.WebResourceRequested += (s, e) =>
			{
				// Only the file name of the path is used, so folder parts are ignored.
				byte[] b = Resource(new Uri(e.Request.Uri).AbsolutePath);
				e.Response = b == null
						? cw.Environment.CreateWebResourceResponse(null, 404, "Not Found", "")
						: cw.Environment.CreateWebResourceResponse(new MemoryStream(b), 200, "OK", "Content-Type: " + Mime(new Uri(e.Request.Uri).AbsolutePath) + "\nCache-Control: no-cache");
			};
			// links to the internet open in the user's own browser; everything else stays here
			cw.NavigationStarting += (s, e) => { if (!e.Uri.StartsWith(Host)) { e.Cancel = true; Open(e.Uri); } };
			// New windows never open inside the program; marking it handled stops the default
			// popup.
			cw.NewWindowRequested += (s, e) => { e.Handled = true; Open(e.Uri); };

			// A message that fails to parse or run is dropped so the handler keeps working.
			cw.WebMessageReceived += (s, e) => { try { OnMessage(e.WebMessageAsJson); } catch { } };

			cw.Navigate(Host + "games/online/index.html");
			return true;
		}
		catch
		{
			return false; // no browser part on this machine
		}
	}
	// what the program serves: its own copy of the site and the picture list
	static byte[] Resource(string path)
	{
		string name = Path.GetFileName(Uri.UnescapeDataString(path));
		// An empty name comes from a path ending in a slash, and "online" from the folder path
		// without one.
		if (name == "" || name == "online") name = "index.html";
		if (name == "pictures.txt") using (var st = typeof(WebForm).Assembly.GetManifestResourceStream("pictures.txt")) return st == null ? null : Read(st);
		using (var st = typeof(WebForm).Assembly.GetManifestResourceStream("web/" + name)) return st == null ? null : Read(st);
	}
	static byte[] Read(Stream st) { using (var ms = new MemoryStream()) { st.CopyTo(ms); return ms.ToArray(); } }
	static string Mime(string p)
	{
		switch (Path.GetExtension(p).ToLowerInvariant())
		{
			case ".html": return "text/html; charset=utf-8";
			case ".css": return "text/css; charset=utf-8";
			case ".js": return "text/javascript; charset=utf-8";
			case ".gif": return "image/gif";
			case ".svg": return "image/svg+xml";
			case ".png": return "image/png";
			default: return "text/plain; charset=utf-8";
		}
	}
	// what the page itself can't do: open the site and the other windows, load and save the picture and word lists
	void OnMessage(string json)
	{
		var m = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(json);
		// Missing or null keys read as "", so cmd is never null.
		Func<string, string> S = key => { object v; return m != null && m.TryGetValue(key, out v) && v != null ? v.ToString() : ""; };
		string cmd = S("cmd");
		if (cmd == "site") { Open(SiteGames); return; }
		if (cmd == "nono-create" || cmd == "words")
		{
			// Starts a second copy of this program for the parts the page can't do itself.
			try { Process.Start(Application.ExecutablePath, "--classic --go " + cmd); } catch { }
			return;
		}
		if (cmd.StartsWith("store-"))
		{
			// The reply carries the request id so the page can match it, and ok stays false unless
			// every step below succeeds.
			var r = new Dictionary<string, object> { ["id"] = S("id"), ["ok"] = false };
			try
			{
				string kind = S("kind");
				string dir = kind == "pics" ? Library.Folder : kind == "words" ? WordList.Folder : null;
				Func<string, string> FileOf = n =>
				{
					// Characters not allowed in a file name become '_', so "a/b" is saved as
					// "a_b.txt"; empty names and names starting with a dot are refused.
					string clean = new string(n.Select(ch => Array.IndexOf(Path.GetInvalidFileNameChars(), ch) >= 0 ? '_' : ch).ToArray()).Trim();
					if (clean.Length == 0 || clean.StartsWith(".")) throw new Exception("name");
					return Path.Combine(dir, clean + ".txt");
				};
				// Any kind other than pics or words ends with ok false.
				if (dir == null) throw new Exception("kind");
				if (cmd == "store-list")
				{
					if (kind == "words") WordList.Seed();
					var list = new List<object>();
					// Files are listed sorted by path, and one that can't be read is left out.
					foreach (var p in Directory.GetFiles(dir, "*.txt").OrderBy(x => x))
						try { list.Add(new Dictionary<string, object> { ["name"] = Path.GetFileNameWithoutExtension(p), ["text"] = File.ReadAllText(p, Encoding.UTF8) }); } catch { }
					r["files"] = list;
				}
				else if (cmd == "store-save") File.WriteAllText(FileOf(S("name")), S("text"), new UTF8Encoding(true));
				else if (cmd == "store-del")
				{
					string f = FileOf(S("name"));
					if (File.Exists(f)) File.Delete(f);
				}
				r["ok"] = true;
			}
			catch { }
			// A reply is always sent, even after a failure, so the page never waits forever.
			web.CoreWebView2.PostWebMessageAsJson(new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(r));
		}
	}
	static void Open(string url)
	{
		// the browser sends anything it can't show (a file, a program); those aren't for this computer
		if (!url.StartsWith("https://") && !url.StartsWith("http://") && !url.StartsWith("mailto:")) return;
		try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } catch { }
	}
}
