/*
 * Queues log messages and shows them in a scrolling text panel. Types other than Log also open a
 * dialog, and later messages wait until that dialog hides. The static helpers and Begin/End only
 * enqueue argument arrays. UpdatePrint runs on each app_update event and drains the queue through
 * PrintNext into _Print, stopping while printWaitNext is set. Messages without callbacks between
 * Begin and End are gathered into one page, which PrintPage flushes as a single block with at most
 * one dialog. Repeated rows are folded into a count, and the panel text is trimmed once it passes
 * maxLogLen characters.
 */
using Framework;
using Framework.AlsaTia;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class EventLog : SingletonScript<EventLog> {
	public enum LogType { Log, Bad, Good, Warn, BeginPage, EndPage, }
	[System.Serializable]
	public class LogTypeConfig {
		public LogType logType;
		public Color color;
		public LogTypeConfig(LogType logType, Color color) {
			this.logType = logType;
			this.color = color;
		}
	}

	/// <summary>
	/// Default colors per type, which Init copies into logTypeColors; types without an entry, such
	/// as the page markers, print in white.
	/// </summary>
	public LogTypeConfig[] logTypeConfigs = new LogTypeConfig[]{
		new LogTypeConfig(LogType.Log, Color.white),
		new LogTypeConfig(LogType.Bad, Color.red),
		new LogTypeConfig(LogType.Good, Color.green),
		new LogTypeConfig(LogType.Warn, Color.yellow),
	};
	private static Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>();

	private const int maxLogLen = 2048;
	public TextCtrl textCtrl;
	public RectTransform content;
	public ScrollRect scrollRect;
	
	private LogType logType;
	/// <summary>
	/// Each entry is the array given to Print: type, text, title, left label, cb0, right label,
	/// cb1; page markers hold only the type. Reading the head does not remove it; _Print or
	/// PrintNext dequeues it.
	/// </summary>
	private Queue<object[]> printQueue = new Queue<object[]>();
	/// <summary>
	/// True while a dialog is open; UpdatePrint stops draining until a hide or button callback
	/// clears it.
	/// </summary>
	private bool printWaitNext;
	/// <summary>
	/// Depth of open Begin/End pairs; a page is flushed only when an End brings it back to false,
	/// so nested pairs form one page.
	/// </summary>
	private ReferenceCount printingPage = new ReferenceCount();
	private string pageText = string.Empty;
	private string pageTitle = string.Empty;
	/// <summary>
	/// Set when any gathered message is not plain Log; PrintPage then opens one dialog for the
	/// whole page.
	/// </summary>
	private bool pageHasNonLog = false;

	private const string foldStringFormat = "<b><i><color=magenta>{1}*</color></i></b>{0}";
	private const string sliceStringFormat = "<color=magenta>...</color>\n";

	public static void Log(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null) {
		Instance.Print(LogType.Log, text, title, left, cb0, right, cb1);
	}
	public static void Bad(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null) {
		Instance.Print(LogType.Bad, text, title, left, cb0, right, cb1);
	}
	public static void Good(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null) {
		Instance.Print(LogType.Good, text, title, left, cb0, right, cb1);
	}
	public static void Warn(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null) {
		Instance.Print(LogType.Warn, text, title, left, cb0, right, cb1);
	}
	public static void Begin() {
		Instance.BeginPage();
	}
	public static void End() {
		Instance.EndPage();
	}

	public void BeginPage() {
		Print(LogType.BeginPage);
	}
	public void EndPage() {
		Print(LogType.EndPage);
	}

	public void Print(params object[] args) {
		printQueue.Enqueue(args);
	}

	public UIDialog _Print(LogType type, string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null) {
		UIDialog dialog = null;
		logType = type;
		string color = GetLogColor(logType);
		string s = string.Format("<color={0}>[{1}]{2}</color>\n", color, title, text);
		// Inside a page, a message without callbacks arrives with cb0 equal to EndPrintWait and is
		// only added to the page. A message with callbacks first flushes the page. If that opens a
		// dialog, it returns without dequeuing, so the same message stays at the head and is
		// retried after the dialog hides.
		if (printingPage) {
			if (cb0 == EndPrintWait) {
				if (pageTitle.Length == 0) {
					pageTitle = title;
				}
				pageText += s;
				if (!pageHasNonLog && type != LogType.Log) {
					pageHasNonLog = true;
				}
				if (printQueue.Count > 0) {
					printQueue.Dequeue();
				}
				return null;
			} else {
				PrintPage();
				if (printWaitNext) {
					return null;
				}
			}
		}
		// Folding runs over the whole panel text, so a row equal to the last one raises its count
		// instead of adding a row. The content height then follows the text so the scroll view can
		// reach the bottom.
		string t = textCtrl.t.text;
		t += s;
		t = FoldString(t, true);
		textCtrl.t.text = t;
		Vector2 size = content.GetSize();
		size.y = textCtrl.t.preferredHeight;
		content.SetSize(size);
		scrollRect.MoveToMax();
		if (logType != LogType.Log) {
			text = G.F("<color={0}>{1}</color>\n", color, text);
			if (right == null) {
				dialog = UIDialog.ShowDialog1(text, title, left, cb0);
			} else {
				dialog = UIDialog.ShowDialog2(text, title, left, cb0, right, cb1);
			}
		}
		// Warn is not Log, so a dialog always exists here; it cannot be closed by touching outside
		// it.
		if (logType == LogType.Warn) {
			dialog.SetTouchHide(false);
			App.Sound.PlayEffect(6);
		}
		logType = LogType.Log;
		// A shown dialog pauses the queue; the hide callback clears the wait even when no button
		// callback runs.
		if(dialog) {
			printWaitNext = true;
			dialog.SetHideCallback(EndPrintWait);
		}
		// This removes the entry PrintNext peeked; in the game-over path the queue is already
		// empty, so nothing is removed.
		if (printQueue.Count > 0) {
			printQueue.Dequeue();
		}
		return dialog;
	}

	private void UpdatePrint(object[] args) {
		GameBase game = GameBase.active;
		// When the game is over, the queue is emptied at once: messages without a callback are
		// printed as one page and the rest are dropped.
		if (!game || !game.Over) {
			while (!printWaitNext && printQueue.Count > 0) {
				PrintNext();
			}
		} else {
			// Page markers and messages with any callback are dropped. Page mode is forced, so
			// every kept message joins one page; PrintPage flushes it and the count is then reset.
			List<object[]> printList = new List<object[]>();
			while (printQueue.Count > 0) {
				args = printQueue.Dequeue();
				LogType logType = (LogType)args[0];
				if (logType != LogType.BeginPage && logType != LogType.EndPage) {
					VoidDelegate cb0 = args.Length > 4 ? (VoidDelegate)args[4] : null;
					VoidDelegate cb1 = args.Length > 6 ? (VoidDelegate)args[6] : null;
					if (cb0 == null && cb1 == null) {
						printList.Add(args);
					}
				}
			}
			if (!printingPage) {
				printingPage++;
			}
			foreach(var o in printList) {
				PrintNext(o);
			}
			PrintPage();
			printingPage.Clear();
		}
	}

	/// <summary>
	/// With no argument the head is only peeked, and the marker branches or _Print dequeue it.
	/// </summary>
	private void PrintNext(object[] args = null) {
		if (args == null) {
			args = printQueue.Peek();
		}
		LogType logType = (LogType)args[0];
		if (logType == LogType.BeginPage) {
			printingPage++;
			printQueue.Dequeue();
			return;
		}
		if (logType == LogType.EndPage) {
			printingPage--;
			printQueue.Dequeue();
			if (!printingPage) {
				PrintPage();
			}
			return;
		}
		string left = args.Length > 3 ? (string)args[3] : string.Empty;
		VoidDelegate cb0 = args.Length > 4 ? (VoidDelegate)args[4] : null;
		string right = args.Length > 5 ? (string)args[5] : null;
		VoidDelegate cb1 = args.Length > 6 ? (VoidDelegate)args[6] : null;
		// Each callback is wrapped so that, after the caller's callback runs, the queue resumes.
		// Messages without callbacks get EndPrintWait, which _Print also uses to recognise page
		// material.
		if (cb0 != null) {
			cb0 = () => {
				VoidDelegate _cb0 = (VoidDelegate)args[4];
				_cb0();
				printWaitNext = false;
			};
		}
		if (cb1 != null) {
			cb1 = () => {
				VoidDelegate _cb1 = (VoidDelegate)args[6];
				_cb1();
				printWaitNext = false;
			};
		}
		if (cb0 == null && cb1 == null) {
			cb0 = EndPrintWait;
		}
		_Print((LogType)args[0], (string)args[1], (string)args[2], left, cb0, right, cb1);
	}

	private void EndPrintWait() {
		printWaitNext = false;
	}

	/// <summary>
	/// Example: "A\nA\nB\n" splits into A, A, B and an empty row. The result is a row with the
	/// magenta 2* prefix before A, then B, each ending in a newline.
	/// </summary>
	private string FoldString(string s, bool slice = false) {
		string r = string.Empty;
		string[] rs = s.Split('\n');
		string lastRow = rs[0];
		int count = 1;
		// Only runs next to each other count as repeats, and a row folded before counts as its
		// repeats; empty rows are dropped, so the output always ends with a newline.
		for (int i = 1; i < rs.Length; i++) {
			string row = rs[i];
			// Example: if the previous row is the folded form of A with count 2 and the new row is
			// A, count becomes 2 and lastRow becomes A. The check below then raises the count to
			// 3.
			Match folded = Regex.Match(lastRow, "^<b><i><color=magenta>(\\d+)\\*</color></i></b>(.*)$");
			if (count == 1 && folded.Success && folded.Groups[2].Value == row) {
				count = int.Parse(folded.Groups[1].Value);
				lastRow = row;
			}
			if (row == lastRow) {
				count++;
			} else {
				if (!string.IsNullOrEmpty(lastRow)) {
					if (count > 1) {
						r += G.F(foldStringFormat, lastRow, count) + "\n";
					} else {
						r += lastRow + "\n";
					}
				}
				count = 1;
				lastRow = row;
			}
		}
		if (!string.IsNullOrEmpty(lastRow)) {
			if (count > 1) {
				r += G.F(foldStringFormat, lastRow, count) + "\n";
			} else {
				r += lastRow + "\n";
			}
		}
		if (slice) {
			r = SliceString(r);
		}
		return r;
	}

	/// <summary>
	/// Example: a 3000-character string keeps its last 1024 characters, from index 1976. The
	/// partial row up to the first newline is dropped unless that newline is the last character,
	/// and the magenta ellipsis row is put in front. Strings of up to 2048 characters are returned
	/// unchanged.
	/// </summary>
	private string SliceString(string s) {
		if (s.Length > maxLogLen) {
			int startIndex = s.Length - (int)(maxLogLen * 0.5);
			s = s.Substring(startIndex);
			int nextRowIndex = s.IndexOf("\n");
			if (nextRowIndex != -1) {
				if(nextRowIndex != s.Length - 1) {
					s = s.Substring(nextRowIndex + 1);
				}
			}
			s = sliceStringFormat + s;
		}
		return s;
	}

	/// <summary>
	/// The page is folded on its own and only sliced together with the panel text, so rows are not
	/// folded across the page boundary. The dialog takes the first gathered title and has an empty
	/// left label.
	/// </summary>
	private void PrintPage() {
		if (pageText.Length == 0) {
			return;
		}
		pageText = FoldString(pageText, true);
		string t = textCtrl.t.text;
		t += pageText;
		t = SliceString(t);
		textCtrl.t.text = t;
		Vector2 size = content.GetSize();
		size.y = textCtrl.t.preferredHeight;
		content.SetSize(size);
		scrollRect.MoveToMax();

		if (pageHasNonLog) {
			var dialog = UIDialog.ShowDialog1(pageText, pageTitle, string.Empty, EndPrintWait);
			printWaitNext = true;
			dialog.SetHideCallback(EndPrintWait);
			dialog.textContent.t.alignment = TextAnchor.MiddleLeft;
		}
		pageText = string.Empty;
		pageTitle = string.Empty;
		pageHasNonLog = false;
	}

	private string GetLogColor(LogType logType) {
		if (logTypeColors.ContainsKey(logType)) {
			return logTypeColors[logType];
		}
		return "white";
	}

	/// <summary>
	/// Clears the panel and all queue and page state, dropping pending messages and any wait.
	/// </summary>
	private void OnGameReset(object[] p) {
		textCtrl.t.text = string.Empty;
		printQueue.Clear();
		printWaitNext = false;
		printingPage.Clear();
		pageText = string.Empty;
		pageTitle = string.Empty;
		pageHasNonLog = false;
	}

	protected override void Init() {
		base.Init();
		for (int i = 0; i < logTypeConfigs.Length; i++) {
			LogTypeConfig logConfig = logTypeConfigs[i];
			logTypeColors[logConfig.logType] = "#" + Common.EncodeColor(logConfig.color);
		}
		Common.OnEvent("game_reset", OnGameReset);
		Common.OnEvent("app_update", UpdatePrint);
	}

	protected override void Remove() {
		base.Remove();
		Common.OffEvent("game_reset", OnGameReset);
		Common.OffEvent("app_update", UpdatePrint);
	}

}
