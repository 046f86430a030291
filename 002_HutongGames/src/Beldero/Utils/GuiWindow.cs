// The maker's immediate-mode GUI window: a title, a rect, a colour, a toolbar and a body drawn by callbacks. A shown window draws itself each OnGUI through one hidden host object, so the component that owns it needs no OnGUI of its own.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
	public class GuiWindow
	{
		public string title = string.Empty;
		public Rect windowRect = new Rect( 0, 0, 200, 200 );
		public Vector2 minWindowSize = new Vector2( 64, 64 );
		public Color GUI_color = Color.white;
		public bool is_visible;

		/// <summary>Draws the window's content below its toolbar.</summary>
		public Action<GuiWindow> BodyCallback;
		/// <summary>Draws extra controls in the toolbar row, before the close button.</summary>
		public Action<GuiWindow> ToolbarCallback;

		/// <summary>
		/// Makes the window visible and puts it above the others.
		/// </summary>
		public void Show()
		{
			is_visible = true;
			Host.Open( this );
		}

		/// <summary>
		/// Centres the window on the screen, at least minWindowSize big.
		/// </summary>
		public void Center()
		{
			FitSize();
			windowRect.x = (Screen.width - windowRect.width) * 0.5f;
			windowRect.y = (Screen.height - windowRect.height) * 0.5f;
		}

		void FitSize()
		{
			windowRect.width = Mathf.Max( windowRect.width, minWindowSize.x );
			windowRect.height = Mathf.Max( windowRect.height, minWindowSize.y );
		}

		void Draw()
		{
			FitSize();
			var color = GUI.color;
			GUI.color = GUI_color;
			GUILayout.BeginHorizontal();
			if( ToolbarCallback != null )
			{
				ToolbarCallback( this );
			}
			if( GUILayout.Button( "X", GUILayout.ExpandWidth( false ) ) )
			{
				is_visible = false;
			}
			GUILayout.EndHorizontal();
			if( is_visible && BodyCallback != null )
			{
				BodyCallback( this );
			}
			GUI.color = color;
		}

		/// <summary>
		/// The hidden object whose OnGUI draws the shown windows, in the order they were last shown.
		/// </summary>
		sealed class Host: MonoBehaviour
		{
			static Host instance;
			readonly List<GuiWindow> windows = new List<GuiWindow>();

			public static void Open( GuiWindow wnd )
			{
				if( !instance )
				{
					var go = new GameObject( "GuiWindows" );
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad( go );
					instance = go.AddComponent<Host>();
				}
				instance.windows.Remove( wnd );
				instance.windows.Add( wnd );
			}

			void OnGUI()
			{
				windows.RemoveAll( w => !w.is_visible );
				foreach( var wnd in windows.ToArray() )
				{
					if( wnd.is_visible )
					{
						wnd.Draw();
					}
				}
			}
		}
	}
}
