/*
 * Records Unity log messages into a static linked list and draws an IMGUI debug overlay made of a
 * main window, a log list, an info box and any extra windows registered by other code. OnEnable
 * builds the windows and subscribes HandleLog to Application.logMessageReceived, and OnDisable
 * unsubscribes it. Update keeps a frame-rate estimate and watches for a three-click gesture that
 * opens the main window. Each window holds a debug_gui back-reference, which lets the main window
 * open the logs and a log entry open the info box.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using Beldero.Utils;

using Debug = UnityEngine.Debug;

[MonoBehaviourSingleton(
	false,
	false,
	false,
	OnlyActive = false,
	AutoCreate = true
)]
public class DebugGUI: MonoBehaviourSingleton<DebugGUI>
{
	/// <summary>
	/// One captured message; tag holds whatever LogTag was when the message arrived.
	/// </summary>
	public struct Log
	{
		public string logString;
		public string stackTrace;
		public LogType logType;
		public string tag;

		/// <summary>
		/// Shared by the color property and the LogsWindow toolbar buttons, so changing one
		/// recolours both.
		/// </summary>
		public static Color32 color_error = Color.red;
		public static Color32 color_warning = Color.yellow;
		public static Color32 color_log = Color.white;

		public Log( string logString, string stackTrace, LogType logType, string tag = null )
		{
			this.logString = logString;
			this.stackTrace = stackTrace;
			this.logType = logType;
			this.tag = tag;
		}

		public Color32 color
		{
			get
			{
				switch( logType )
				{
					case LogType.Error:
					case LogType.Assert:
					case LogType.Exception:
						return color_error;
					case LogType.Warning:
						return color_warning;
					default:
						return color_log;
				}
			}
		}
		public bool isError { get { return logType == LogType.Exception | logType == LogType.Error | logType == LogType.Assert; } }
		public bool isWarning { get { return logType == LogType.Warning; } }
		public bool isLog { get { return logType == LogType.Log; } }
	}

	/// <summary>
	/// One-shot tag: HandleLog attaches it to the next received message and then resets it to null.
	/// </summary>
	public static string LogTag = null;

	/// <summary>
	/// Static and unbounded; entries are only removed by the Clear button in LogsWindow.
	/// </summary>
	public static LinkedList<Log> logs = new LinkedList<Log>();

	public bool ShowGUI = true;

	public bool StartHidden = true;
	public bool CenterOnShow = true;

	/// <summary>
	/// A click more than clickTimeWindow seconds after the previous one restarts the gesture; the
	/// thresholds are distances in screen pixels.
	/// </summary>
	private float lastTimeClick = 0f;
	public float clickTimeWindow = 1f;
	public float thresholdNear = 20f;
	public float thresholdFar = 40f;

	private List<Vector2> clicks = new List<Vector2>();

	public MainDebugWindow wndMain;
	public LogsWindow wndLogs;
	public InfoboxWindow wndInfobox;
	public List<GuiWindow> extraWindows = new List<GuiWindow>();


	public static bool LoggingEnabled = true;

	/// <summary>
	/// Exponent changed in 0.125 steps and clamped to [-1, 1] by GUIScaleFactor, so the GUI scale
	/// ranges from half to double.
	/// </summary>
	private static float gui_scale_factor = 0;

	// ------------------------------------------

	private static float fps = 0;
	private static float fps_frames = 0;
	private static float fps_last_update = 0;
	private static float fps_update_delay = 0.1f;

	// ------------------------------------------

	private static Application.LogCallback _HandleLog;
	/// <summary>
	/// A separate delegate still removes the one added in OnEnable, because delegate equality
	/// compares target and method and both wrap the same static HandleLog.
	/// </summary>
	private static Application.LogCallback __HandleLog;

	// ------------------------------------------

	public class MainDebugWindow: GuiWindow
	{
		public DebugGUI debug_gui;

		private static float current_level = 0;

		public MainDebugWindow(): base()
		{
			title = "Debug";
			windowRect = new Rect( 0, 0, 200, 200 );
			BodyCallback = Draw_Body;

			// Starts at the active scene's build index so the slider opens on the current level.
			current_level = SceneManager.GetActiveScene().buildIndex;
		}

		private void Draw_Body( GuiWindow wnd )
		{
			GUILayout.BeginHorizontal();
			if( GUILayout.Button( "<" ) )
			{
				gui_scale_factor -= 0.125f;
			}
			// Any non-zero timeScale counts as running; Resume always restores 1, not the previous
			// value.
			if( Mathf.Abs( Time.timeScale ) > float.Epsilon )
			{
				if( GUILayout.Button( "Pause" ) )
				{
					Time.timeScale = 0f;
				}
			}
			else
			{
				if( GUILayout.Button( "Resume" ) )
				{
					Time.timeScale = 1f;
				}
			}
			if( GUILayout.Button( ">" ) )
			{
				gui_scale_factor += 0.125f;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			// Sets the averaging window, in seconds, that Update uses for the FPS figure.
			fps_update_delay = GUILayout.HorizontalSlider( fps_update_delay, 0, 1 );
			GUILayout.Button( string.Format( "{0,6:0.00}", fps ), GUILayout.ExpandWidth( false ) );
			GUILayout.EndHorizontal();

			if( GUILayout.Button( "Logs" ) )
			{
				debug_gui.wndLogs.Show();
			}

			GUILayout.Button( "Scene" );
			GUILayout.Button( "Object" );

			foreach( var item in debug_gui.extraWindows )
			{
				if( GUILayout.Button( item.title ) )
				{
					item.Show();
				}
			}

			current_level = GUILayout.HorizontalSlider( current_level, 0, SceneManager.sceneCountInBuildSettings - 1 );
			// The slider is continuous; for example, with three scenes it spans 0 to 2, and 1.4
			// rounds to level 1.
			int curr = Mathf.RoundToInt( current_level );
			if( GUILayout.Button( "Load level " + curr ) )
			{
				SceneManager.LoadScene( curr );
			}
		}

	}

	public class LogsWindow: GuiWindow
	{
		public DebugGUI debug_gui;
		public string filterTag = null;
		private static bool use_tag_filter = true;

		public LogsWindow(): base()
		{
			title = "Logs";
			windowRect = new Rect( 0, 0, 200, 200 );
			minWindowSize.x = 128;
			Center();
			BodyCallback = Draw_Body;
			ToolbarCallback = Draw_Toolbar;
		}

		private void InitStyles()
		{
			// Created lazily during drawing because GUI.skin can only be read inside GUI calls.
			if( btn_style == null )
			{
				btn_style = new GUIStyle( GUI.skin.button );
				btn_style.alignment = TextAnchor.MiddleCenter;
				btn_style.margin = new RectOffset( 0, 0, 0, 0 );
			}
		}

		private void Draw_Toolbar( GuiWindow wnd )
		{
			InitStyles();
			// btn_style is shared with Draw_Body, which sets it to left alignment, so each drawer
			// sets alignment before use.
			btn_style.alignment = TextAnchor.MiddleCenter;

			GUI.color = wnd.GUI_color;
			if( GUILayout.Button( "Clear", btn_style ) )
			{
				logs.Clear();
			}
			GUI.color = Color.green;
			if( !use_tag_filter )
			{
				GUI.color = GUI.color.SetA( 0.5f );
			}
			use_tag_filter = GUILayout.Toggle( use_tag_filter, "#", btn_style );

			GUI.color = Log.color_log;
			if( hide_Logs )
			{
				GUI.color = GUI.color.SetA( 0.5f );
			}
			// The toggle shows the visible state, so the hide flag is stored inverted; a dimmed
			// button means that level is hidden.
			hide_Logs = !GUILayout.Toggle( !hide_Logs, ".", btn_style );

			GUI.color = Log.color_warning;
			if( hide_Warnings )
			{
				GUI.color = GUI.color.SetA( 0.5f );
			}
			hide_Warnings = !GUILayout.Toggle( !hide_Warnings, "?", btn_style );

			GUI.color = Log.color_error;
			if( hide_Errors )
			{
				GUI.color = GUI.color.SetA( 0.5f );
			}
			hide_Errors = !GUILayout.Toggle( !hide_Errors, "!", btn_style );

			GUI.color = wnd.GUI_color;
		}


		private static bool hide_Logs = false;
		private static bool hide_Warnings = false;
		private static bool hide_Errors = false;

		private static GUIStyle btn_style;

		private void Draw_Body( GuiWindow wnd )
		{
			InitStyles();
			btn_style.alignment = TextAnchor.MiddleLeft;

			// Tag filtering applies only with a non-empty filterTag and the "#" toggle on; then
			// only exact tag matches appear, so untagged logs are hidden.
			bool use_filter = (!string.IsNullOrEmpty( filterTag ) && use_tag_filter);
			for( LinkedListNode<Log> node = logs.First; node != null; node = node.Next )
			{
				var log = node.Value;
				if( hide_Logs && log.isLog )
				{
					continue;
				}
				if( hide_Warnings && log.isWarning )
				{
					continue;
				}
				if( hide_Errors && log.isError )
				{
					continue;
				}
				if( use_filter && filterTag != log.tag )
				{
					continue;
				}
				GUI.contentColor = log.color;
				// The transparent background makes entries read as coloured text; clicking one
				// opens the info box with message, stack trace and colour.
				GUI.backgroundColor = GUI.contentColor.SetA( 0 );
				if( GUILayout.Button( log.logString, btn_style, GUILayout.ExpandWidth( false ) ) )
				{
					debug_gui.wndInfobox.ShowContent( log.logString + "\n\n" + log.stackTrace, GUI.contentColor );
				}
			}
		}

	}

	public class InfoboxWindow: GuiWindow
	{
		public DebugGUI debug_gui;

		private static GUIStyle btn_style;

		public string content = string.Empty;
		public Color color = Color.white;

		public InfoboxWindow(): base()
		{
			title = "Info";
			windowRect = new Rect( 0, 0, 200, 200 );
			Center();
			BodyCallback = Draw_Body;
		}

		private void InitStyles()
		{
			if( btn_style == null )
			{
				btn_style = new GUIStyle( GUI.skin.button );
				btn_style.alignment = TextAnchor.MiddleCenter;
				btn_style.margin = new RectOffset( 0, 0, 0, 0 );
				btn_style.wordWrap = true;
			}
		}

		private void Draw_Body( GuiWindow wnd )
		{
			InitStyles();

			GUI.contentColor = color;
			if( GUILayout.Button( content, btn_style, GUILayout.ExpandHeight( true ), GUILayout.ExpandWidth( true ) ) )
			{
				// Clicking anywhere on the text closes the box.
				wnd.is_visible = false;
			}
		}

		public void ShowContent( string content, Color color )
		{
			// Trim drops the trailing blank lines left when the stack trace is empty.
			this.content = content.Trim();
			this.color = color;
			Show();
		}
	}

	// ------------------------------------------

	private void OnEnable()
	{
		InitWindows();
		// Cached statically so every enable reuses one delegate instance.
		if( _HandleLog == null )
		{
			_HandleLog = new Application.LogCallback( HandleLog );
		}
		Application.logMessageReceived += _HandleLog;
	}

	private void OnDisable()
	{
		if( __HandleLog == null )
		{
			__HandleLog = new Application.LogCallback( HandleLog );
		}
		Application.logMessageReceived -= __HandleLog;
	}

	private static void HandleLog( string logString, string stackTrace, LogType logType )
	{
		if( LoggingEnabled )
		{
			logs.AddLast( new Log( logString, stackTrace, logType, DebugGUI.LogTag ) );
		}
		// Reset even when logging is disabled, so a tag never carries over to a later message.
		LogTag = null;
	}

	/// <summary>
	/// Prints to the Unity console in debug builds while LoggingEnabled is cleared, so HandleLog
	/// skips the message; the previous flag value is then restored.
	/// </summary>
	public static void NinjaLog( object message, Object context = null )
	{
		bool le = LoggingEnabled;
		LoggingEnabled = false;
		if( Debug.isDebugBuild )
		{
			Debug.Log( message, context );
		}
		LoggingEnabled = le;
	}

	public static float GUIScaleFactor
	{
		get
		{
			// Writing the clamp back stops repeated "<" or ">" presses from accumulating past the
			// bounds; for example, PixelsPerCm 80 gives a base of 80 * 0.5 / 20 = 2, and a factor
			// of -1 halves it to 1.
			gui_scale_factor = Mathf.Clamp( gui_scale_factor, -1f, 1f );

			float px_per_cm = 20f;
			float scale_factor = PlatformUtils.PixelsPerCm * 0.5f / px_per_cm;

			scale_factor *= Mathf.Pow( 2, gui_scale_factor );
			return scale_factor;
		}
	}

	private void Update()
	{
		float time = Time.realtimeSinceStartup;

		fps_frames += 1;
		// Frames are averaged over the elapsed window; for example, 7 frames counted when 0.11 s
		// have passed with a 0.1 s delay gives about 63.6.
		if( time > fps_last_update + fps_update_delay )
		{
			fps = fps_frames / (time - fps_last_update);
			fps_last_update = time;
			fps_frames = 0;
		}

		Vector2 posClick = Input.mousePosition;
		posClick = new Vector2( Input.mousePosition.x, Input.mousePosition.y );


		if( Input.GetMouseButtonDown( 0 ) )
		{
			if( Mathf.Abs( time - lastTimeClick ) > clickTimeWindow )
			{
				clicks.Clear();
			}
			clicks.Add( posClick );
			// Only the last three clicks are kept.
			if( clicks.Count > 3 )
			{
				clicks.RemoveRange( 0, clicks.Count - 3 );
			}
			if( clicks.Count == 3 )
			{
				// Opens when the first two clicks are far apart and the third returns near the
				// first: clicks at (0,0), (100,0), (5,5) give 100 > 40 and about 7 < 20.
				var p1 = clicks[1] - clicks[0];
				var p2 = clicks[0] - clicks[2];
				if( p1.magnitude > thresholdFar && p2.magnitude < thresholdNear )
				{
					wndMain.Show();
				}
			}
			lastTimeClick = time;
		}
	}

	// -------------------------------------

	public void AddExtraWindow( GuiWindow wnd )
	{
		extraWindows.Add( wnd );
	}

	public GuiWindow FindExtraWindow( string title )
	{
		// Returns the first match by title; with duplicate titles, only that first one is found or
		// removed.
		for( int i = 0 ; i < extraWindows.Count ; i++ )
		{
			if( extraWindows[i].title == title )
			{
				return extraWindows[i];
			}
		}
		return null;
	}

	public void RemoveExtraWindow( string title )
	{
		var wnd = FindExtraWindow( title );
		if( wnd != null )
		{
			extraWindows.Remove( wnd );
		}
	}

	public void RemoveExtraWindow( GuiWindow wnd )
	{
		// List.Remove returns false for a window that is not in the list, leaving it unchanged.
		try
		{
			extraWindows.Remove( wnd );
		}
		catch( System.Exception )
		{
		}
	}

	// -------------------------------------

	public void InitWindows( bool force_show = false )
	{
		// Reactivates the object and component and clears StartHidden so the main window is shown
		// below.
		if( force_show )
		{
			gameObject.SetActive( true );
			enabled = true;
			ShowGUI = true;
			StartHidden = false;
		}
		// Windows are created only once; existing ones are kept across enables.
		if( wndMain == null )
		{
			wndMain = new MainDebugWindow();
			wndMain.debug_gui = this;
		}
		if( wndLogs == null )
		{
			wndLogs = new LogsWindow();
			wndLogs.debug_gui = this;
		}
		if( wndInfobox == null )
		{
			wndInfobox = new InfoboxWindow();
			wndInfobox.debug_gui = this;
		}
		if( !StartHidden )
		{
			wndMain.Show();
		}
	}

}
