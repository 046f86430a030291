#define ENABLE_SHADOW

using UnityEngine;

namespace Beldero.Utils
{
	[ExecuteInEditMode]
	public class RoundRectMesh : MonoBehaviour
	{

		static readonly int _idBorderRadius = Shader.PropertyToID( "_BorderRadius" );
		static readonly int _idBorderBlur = Shader.PropertyToID( "_BorderBlur" );

		public Material material;

		Mesh mesh;
		Material mat;

		Transform tfm;
		MeshFilter mesh_filter;
		MeshRenderer _renderer;
		BoxCollider2D _collider;

		// ------------------------------------------------

		public RoundRect roundRect;

		public RoundRectMesh shadowObject; // Optional Component

		bool isShadow { get { return RoundRect.Dependent( material ); } }
		
		public Vector2 pivot = new Vector2( 0.5f, 0.5f );
		public Vector2 size = new Vector2( 100, 100 );

		public Color color = Color.white;

		public bool raycastTarget = true;

		Rect rect { get { return new Rect( Vector2.Scale( -pivot, size ), size ); } }

		Vector2 expand_size = Vector2.zero;
		Rect expand_rect { get { return new Rect( -pivot.x * expand_size.x, -pivot.y * expand_size.y, expand_size.x, expand_size.y ); } }
		Rect total_rect = new Rect();

		// ---------------------------------------------

		float last_update_time = -1;

		// ----------------------------------

		void Awake()
		{
			if( roundRect == null )
			{
				roundRect = new RoundRect();
			}
			tfm = transform;
			CacheComponents();
		}
			
		void OnEnable()
		{
			CacheComponents();
			UpdateGeometry();
		}

		void CacheComponents()
		{
			if( !mesh_filter ) mesh_filter = GetComponent<MeshFilter>();
			if( !mesh_filter ) mesh_filter = gameObject.AddComponent<MeshFilter>();
			if( !_renderer ) _renderer = GetComponent<MeshRenderer>();
			if( !_renderer ) _renderer = gameObject.AddComponent<MeshRenderer>();
			if( !_collider ) _collider = GetComponent<BoxCollider2D>();
			if( !_collider ) _collider = gameObject.AddComponent<BoxCollider2D>();
		}

		void UpdateMat()
		{
			if( isShadow )
			{
				return;
			}
			CacheComponents();
			Rect rect = this.rect;
			Vector2 t_size = size;
			roundRect.UpdateMaterial( ref mat, material, ref t_size );
			_renderer.sharedMaterial = mat;
			if( shadowObject )
			{
				shadowObject.CacheComponents();
				shadowObject.material = mat;
				RoundRect.UpdateShadowMaterial( ref shadowObject.mat, mat );
				shadowObject._renderer.sharedMaterial = shadowObject.mat;
			}
			if( RoundRect.UpdateRect( rect.center, t_size, mat, color, ref expand_size, ref total_rect, shadowObject ) )
			{
				UpdateGeometry();
			}
		}

		void OnWillRenderObject()
		{
			if( Time.realtimeSinceStartup != last_update_time )
			{
				last_update_time = Time.realtimeSinceStartup;
				UpdateFrame();
			}
			Camera cam = Camera.current;
			if( !cam )
			{
				return;
			}
			if( !mat )
			{
				UpdateMat();
			}
			float rad = ObjectUtils.PixelSize( cam, tfm ).magnitude / Mathf.Sqrt( 2 );
			mat.SetFloat( _idBorderBlur, Mathf.Max(mat.GetFloat( _idBorderBlur ), rad) );
		}

		void OnDestroy()
		{
			if( Application.isPlaying )
			{
				if( mesh )
				{
					Destroy( mesh );
				}
				if( mat )
				{
					Destroy( mat );
				}
				if( shadowObject )
				{
					Destroy( shadowObject.gameObject );
				}
			}
			else
			{
				if( mesh )
				{
					DestroyImmediate( mesh );
				}
				if( mat )
				{
					DestroyImmediate( mat );
				}
				if( shadowObject )
				{
					DestroyImmediate( shadowObject.gameObject );
				}
			}
		}

		void UpdateFrame()
		{
#if ENABLE_SHADOW
			if( isShadow )
			{
				return;
			}
			// Update Shadow
			if( shadowObject )
			{
				Transform stfm = shadowObject.transform;
				RoundRect.UpdateShadowMatrix( tfm, stfm );

				shadowObject.pivot = pivot;
				shadowObject.size = size;
				shadowObject.expand_size = expand_size;
				shadowObject.total_rect = total_rect;
				shadowObject.material = mat;

                shadowObject.raycastTarget = false;
				shadowObject.UpdateCollider();
				shadowObject.UpdateGeometry();
			}
#endif
			Bounds bounds = new Bounds();
			if( roundRect.fitToChildren && ObjectUtils.UpdateBounds( transform, ref bounds, true, false ) != 0 )
			{
				this.size = (Vector2)bounds.size + roundRect.fitMargin * 2;
				UpdateMat();
				this.pivot = new Vector2( 0.5f - bounds.center.x / expand_size.x, 0.5f - bounds.center.y / expand_size.y );
				UpdateGeometry();
			}
			else
			{
				UpdateMat();
				UpdateCollider();
			}
		}

		void UpdateGeometry()
		{
			CacheComponents();
			RoundRect.PopulateMesh( ref mesh, pivot, size, expand_size, total_rect, isShadow ? Color.clear : this.color );
			mesh_filter.sharedMesh = mesh;
			UpdateCollider();
		}

		static Vector2 min_coll_size = new Vector2( 1, 1 );

		void UpdateCollider()
		{
			CacheComponents();
			_collider.enabled = raycastTarget;
			if( raycastTarget )
			{
				if( !mat )
				{
					UpdateMat();
				}
				_collider.offset = rect.center;

				// Update border radius \ border
				float prop_br = mat.GetFloat( _idBorderRadius );
				Vector3 c_lscale = this.transform.lossyScale;
				Vector2 t_size = expand_rect.size;
				t_size.y -= 2 * prop_br * (c_lscale.x / c_lscale.y);
				t_size.x -= 2 * prop_br * Mathf.Min( c_lscale.y / c_lscale.x, 1 );
				_collider.size = Vector2.Max( t_size, min_coll_size );
				_collider.edgeRadius = prop_br * Mathf.Min( c_lscale.x, c_lscale.y );
			}
		}

		// -------------------------------------

		public Material materialForRendering
		{
			get
			{
				if( !mat )
					UpdateMat();
				return mat;
			}
		}
		
		public Texture mainTexture
		{
			get
			{
				if( !mat )
					UpdateMat();
				return mat.mainTexture;
			}
		}

	}
}
