// The maker's rounded rectangle, shared by RoundRectGraphic (uGUI) and RoundRectMesh (world space): its style (corner radius, border, gradient, shadow, fit to children), the material instance whose properties the round-rect shader reads, and the quad mesh that shader fills with the shape.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Beldero.Utils
{
	/// <summary>
	/// The shape is drawn by the shader, from the material and the mesh:
	/// - the material (UpdateMaterial, a copy of the one set by the user) holds _BorderRadius (outer corner radius),
	///   _BorderSize, _BorderColor, _GradientColor0 (top) / _GradientColor1 (bottom), _ShadowPosition, _ShadowColor,
	///   _BorderBlur (edge softness; the callers raise it to at least one screen pixel) and _Color (UpdateRect);
	///   a shadow's material (UpdateShadowMaterial) is a copy with _IsShadow = 1: it draws the shape moved by
	///   _ShadowPosition, in _ShadowColor.
	/// - the mesh (PopulateMesh) is one quad over total_rect: uv is the position from the shape's centre, uv2 the
	///   shape's half size, the vertex colour the graphic's colour.
	/// The border lies around the given size: the shape's outer size (expand_size) is size + 2 * borderSize.
	/// </summary>
	[Serializable]
	public class RoundRect
	{
		public float borderRadius = 10f;
		public float borderSize = 0f;
		public Color borderColor = Color.black;
		public Color gradientColor0 = Color.white;
		public Color gradientColor1 = Color.white;
		public Vector2 shadowPosition = new Vector2( 0f, -5f );
		public Color shadowColor = new Color( 0f, 0f, 0f, 0.5f );

		/// <summary>Resize to the children's bounds plus fitMargin on each side.</summary>
		public bool fitToChildren = false;
		public Vector2 fitMargin = Vector2.zero;

		// The materials made here: a graphic whose material is one of them is another's shadow.
		static readonly ConditionalWeakTable<Material, object> made = new ConditionalWeakTable<Material, object>();

		const string ShaderName = "Beldero/RoundRect";

		public static bool Dependent( Material material )
		{
			object o;
			return material && made.TryGetValue( material, out o );
		}

		static Material Make( Material source, string suffix )
		{
			var mat = source ? new Material( source ) : new Material( Shader.Find( ShaderName ) ) { name = ShaderName };
			mat.name += suffix;
			made.Add( mat, null );
			return mat;
		}

		/// <summary>
		/// Keeps mat an instance of source (made again when missing or when source's shader changed) with this
		/// style written over source's properties. size becomes the shape's outer size (grown by the border).
		/// </summary>
		public void UpdateMaterial( ref Material mat, Material source, ref Vector2 size )
		{
			if( !mat || (source && mat.shader != source.shader) )
			{
				if( mat ) UnityEngine.Object.Destroy( mat );
				mat = Make( source, " (RoundRect)" );
			}
			else if( source )
			{
				mat.CopyPropertiesFromMaterial( source );
			}
			size = Vector2.Max( size, Vector2.zero );
			var border = Mathf.Max( borderSize, 0f );
			var radius = Mathf.Clamp( borderRadius, 0f, Mathf.Min( size.x, size.y ) * 0.5f ) + border;
			size += Vector2.one * (2f * border);

			mat.SetFloat( "_BorderRadius", radius );
			mat.SetFloat( "_BorderSize", border );
			mat.SetColor( "_BorderColor", borderColor );
			mat.SetColor( "_GradientColor0", gradientColor0 );
			mat.SetColor( "_GradientColor1", gradientColor1 );
			mat.SetVector( "_ShadowPosition", shadowPosition );
			mat.SetColor( "_ShadowColor", shadowColor );
			mat.SetFloat( "_IsShadow", 0f );
			// Softness starts from the source's value each time; the callers then raise it to a pixel.
			mat.SetFloat( "_BorderBlur", source && source.HasProperty( "_BorderBlur" ) ? source.GetFloat( "_BorderBlur" ) : 0f );
			if( !mat.HasProperty( "_MainTex" ) )
			{
				mat.mainTexture = null;
			}
		}

		/// <summary>
		/// The shadow's material: a copy of mat's properties with _IsShadow on.
		/// </summary>
		public static void UpdateShadowMaterial( ref Material shadow_mat, Material mat )
		{
			if( !mat )
			{
				return;
			}
			if( !shadow_mat || shadow_mat.shader != mat.shader )
			{
				if( shadow_mat ) UnityEngine.Object.Destroy( shadow_mat );
				shadow_mat = Make( mat, " (Shadow)" );
			}
			else
			{
				shadow_mat.CopyPropertiesFromMaterial( mat );
			}
			shadow_mat.SetFloat( "_IsShadow", 1f );
		}

		/// <summary>
		/// Sets _Color and works out the shape's outer size (expand_size) and the rect the mesh must cover
		/// (total_rect, local): the shape around center, with the shadow's place when there is a shadow, grown by
		/// the edge softness. True when either changed, so the mesh must be rebuilt.
		/// </summary>
		public static bool UpdateRect( Vector2 center, Vector2 size, Material mat, Color color, ref Vector2 expand_size, ref Rect total_rect, bool shadow )
		{
			mat.SetColor( "_Color", color );
			var blur = Mathf.Max( mat.GetFloat( "_BorderBlur" ), 0f );
			var half = size * 0.5f + Vector2.one * blur;
			float x0 = center.x - half.x, y0 = center.y - half.y, x1 = center.x + half.x, y1 = center.y + half.y;
			if( shadow )
			{
				Vector2 s = mat.GetVector( "_ShadowPosition" );
				x0 = Mathf.Min( x0, x0 + s.x ); x1 = Mathf.Max( x1, x1 + s.x );
				y0 = Mathf.Min( y0, y0 + s.y ); y1 = Mathf.Max( y1, y1 + s.y );
			}
			var total = new Rect( x0, y0, x1 - x0, y1 - y0 );
			var changed = expand_size != size || total_rect != total;
			expand_size = size;
			total_rect = total;
			return changed;
		}

		/// <summary>
		/// Puts the shadow where the main one is: same parent, drawn just before it, same local position,
		/// rotation and scale.
		/// </summary>
		public static void UpdateShadowMatrix( Transform tfm, Transform stfm )
		{
			if( stfm.parent != tfm.parent )
			{
				stfm.SetParent( tfm.parent, false );
			}
			if( stfm.GetSiblingIndex() > tfm.GetSiblingIndex() )
			{
				stfm.SetSiblingIndex( tfm.GetSiblingIndex() );
			}
			stfm.localPosition = tfm.localPosition;
			stfm.localRotation = tfm.localRotation;
			stfm.localScale = tfm.localScale;
		}

		// The quad over total (or, before UpdateRect has run, over the shape): corners bottom left, top left,
		// top right, bottom right; uv from the shape's centre, which is the centre of the rect of this size
		// and pivot; uv2 the shape's half size.
		static void Quad( Vector2 pivot, Vector2 size, Vector2 expand, Rect total, Vector3[] v, Vector2[] uv, Vector2[] uv2 )
		{
			var center = Vector2.Scale( new Vector2( 0.5f, 0.5f ) - pivot, size );
			if( expand.x <= 0f && expand.y <= 0f )
			{
				expand = size;
			}
			if( total.width <= 0f || total.height <= 0f )
			{
				total = new Rect( center - expand * 0.5f, expand );
			}
			v[0] = new Vector3( total.xMin, total.yMin );
			v[1] = new Vector3( total.xMin, total.yMax );
			v[2] = new Vector3( total.xMax, total.yMax );
			v[3] = new Vector3( total.xMax, total.yMin );
			for( int i = 0; i < 4; ++i )
			{
				uv[i] = (Vector2)v[i] - center;
				uv2[i] = expand * 0.5f;
			}
		}

		static readonly int[] quad_triangles = { 0, 1, 2, 2, 3, 0 };

		public static void PopulateMesh( VertexHelper vh, Vector2 pivot, Vector2 size, Vector2 expand, Rect total, Color color )
		{
			var v = new Vector3[4];
			var uv = new Vector2[4];
			var uv2 = new Vector2[4];
			Quad( pivot, size, expand, total, v, uv, uv2 );
			vh.Clear();
			for( int i = 0; i < 4; ++i )
			{
				vh.AddVert( new UIVertex { position = v[i], color = color, uv0 = uv[i], uv1 = uv2[i] } );
			}
			vh.AddTriangle( 0, 1, 2 );
			vh.AddTriangle( 2, 3, 0 );
		}

		public static void PopulateMesh( ref Mesh mesh, Vector2 pivot, Vector2 size, Vector2 expand, Rect total, Color color )
		{
			if( !mesh )
			{
				mesh = new Mesh { name = "RoundRect" };
			}
			var v = new Vector3[4];
			var uv = new Vector2[4];
			var uv2 = new Vector2[4];
			Quad( pivot, size, expand, total, v, uv, uv2 );
			mesh.Clear();
			mesh.vertices = v;
			mesh.colors = new[] { color, color, color, color };
			mesh.uv = uv;
			mesh.uv2 = uv2;
			mesh.triangles = quad_triangles;
		}
	}
}
