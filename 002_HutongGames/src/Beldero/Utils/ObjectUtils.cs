// The maker's object helpers for the round-rect components: how big one screen pixel is in an object's local units, and the bounds of what an object's hierarchy draws.
using UnityEngine;
using UnityEngine.UI;

namespace Beldero.Utils
{
	public static class ObjectUtils
	{
		/// <summary>
		/// One screen pixel in rtfm's local units. An overlay canvas (or a camera canvas without its camera) maps
		/// world units to pixels; the others are seen through their camera (a world-space canvas without one
		/// through the main camera).
		/// </summary>
		public static Vector2 PixelSize( Canvas canvas, RectTransform rtfm )
		{
			Camera cam = null;
			if( canvas && canvas.renderMode != RenderMode.ScreenSpaceOverlay )
			{
				cam = canvas.worldCamera;
				if( !cam && canvas.renderMode == RenderMode.WorldSpace )
				{
					cam = Camera.main;
				}
			}
			if( cam )
			{
				return PixelSize( cam, rtfm );
			}
			return PerScale( 1f, rtfm.lossyScale );
		}

		/// <summary>
		/// One pixel of cam's screen in tfm's local units, at tfm's distance for a perspective camera.
		/// </summary>
		public static Vector2 PixelSize( Camera cam, Transform tfm )
		{
			var h = cam.pixelRect.height;
			if( h <= 0f )
			{
				return Vector2.zero;
			}
			float world;
			if( cam.orthographic )
			{
				world = 2f * cam.orthographicSize / h;
			}
			else
			{
				var ctfm = cam.transform;
				var d = Mathf.Abs( Vector3.Dot( tfm.position - ctfm.position, ctfm.forward ) );
				world = 2f * d * Mathf.Tan( cam.fieldOfView * 0.5f * Mathf.Deg2Rad ) / h;
			}
			return PerScale( world, tfm.lossyScale );
		}

		static Vector2 PerScale( float world, Vector3 scale )
		{
			var sx = Mathf.Abs( scale.x );
			var sy = Mathf.Abs( scale.y );
			return new Vector2( sx > 0f ? world / sx : world, sy > 0f ? world / sy : world );
		}

		/// <summary>
		/// Adds to bounds (in tfm's local space) what tfm itself (self) and its active descendants (children)
		/// draw: an enabled Renderer's bounds, or else an enabled UI Graphic's rect. The first one found replaces
		/// bounds. Returns how many were added.
		/// </summary>
		public static int UpdateBounds( Transform tfm, ref Bounds bounds, bool children, bool self )
		{
			var count = 0;
			if( self )
			{
				Add( tfm, tfm, ref bounds, ref count );
			}
			if( children )
			{
				AddChildren( tfm, tfm, ref bounds, ref count );
			}
			return count;
		}

		static void AddChildren( Transform root, Transform t, ref Bounds bounds, ref int count )
		{
			for( int i = 0; i < t.childCount; ++i )
			{
				var child = t.GetChild( i );
				if( !child.gameObject.activeInHierarchy )
				{
					continue;
				}
				Add( root, child, ref bounds, ref count );
				AddChildren( root, child, ref bounds, ref count );
			}
		}

		static readonly Vector3[] corners = new Vector3[8];

		static void Add( Transform root, Transform t, ref Bounds bounds, ref int count )
		{
			var n = 0;
			var renderer = t.GetComponent<Renderer>();
			var graphic = t.GetComponent<Graphic>();
			if( renderer && renderer.enabled )
			{
				var b = renderer.bounds;
				Vector3 min = b.min, max = b.max;
				for( ; n < 8; ++n )
				{
					corners[n] = new Vector3( (n & 1) == 0 ? min.x : max.x, (n & 2) == 0 ? min.y : max.y, (n & 4) == 0 ? min.z : max.z );
				}
			}
			else if( graphic && graphic.enabled && t is RectTransform )
			{
				((RectTransform)t).GetWorldCorners( corners );
				n = 4;
			}
			for( int i = 0; i < n; ++i )
			{
				var p = root.InverseTransformPoint( corners[i] );
				if( count == 0 && i == 0 )
				{
					bounds = new Bounds( p, Vector3.zero );
				}
				else
				{
					bounds.Encapsulate( p );
				}
			}
			if( n > 0 )
			{
				++count;
			}
		}
	}
}
