/*
 * Renders a camera into an off-screen texture and gives the resulting Texture2D to the owner
 * object's material. OnEnter checks the owner, the camera and the size. If the owner already has a
 * MeshRenderer, it sets the picture on that material under nameVarTxr. If it has none and a shader
 * name is set, it adds a MeshRenderer with a new material from that shader, plus a MeshFilter
 * holding a quad sized from the camera. GettingPicture reads the shared _width, _height and
 * _cameraForScreenShot fields, so OnEnter fills them first. Every branch ends with Finish.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class PE_GetRenderTexture : FsmStateAction
	{
		public FsmOwnerDefault Receiving;
		public FsmGameObject goCameraRender;
		public FsmString nameVarTxr;
		public FsmString nameShader;
		public FsmInt widthTexture = 0;
		public FsmInt heightTexture = 0;
		
		private int _width;
		private int _height;
		private Camera _cameraForScreenShot;
		private MeshRenderer _meshRend;
		private MeshFilter _meshFilt;
		public override void OnEnter()
		{
			if(Fsm.GetOwnerDefaultTarget(Receiving) == null)
			{
				Debug.Log("RECEIVING IS EMPTY !!!");
				Finish();
			} else
			if(goCameraRender.Value == null)
			{
				Debug.Log("CAMERA_RENDER IS EMPTY !!!");
				Finish();
			} else
			if(widthTexture.Value == 0 || heightTexture.Value == 0)
			{
				Debug.Log("WIDTH OR HEIGHT IS NULL");
				Finish();
			} else
			{
				var go = Fsm.GetOwnerDefaultTarget(Receiving);
				_width = widthTexture.Value;
				_height = heightTexture.Value;
				// GettingPicture takes no arguments and reads these fields, so they must be set
				// before it is called.
				_cameraForScreenShot = goCameraRender.Value.GetComponent<Camera>();
				if(go.GetComponent<MeshRenderer>() != null){
					go.GetComponent<MeshRenderer>().material.SetTexture(nameVarTxr.Value,GettingPicture());
				} else
				if(nameShader.Value != null){
					_meshRend = go.AddComponent<MeshRenderer>();
					_meshRend.material = new Material (Shader.Find (nameShader.Value));
					_meshRend.material.SetTexture (nameVarTxr.Value, GettingPicture ());
					_meshFilt = go.AddComponent<MeshFilter> ();
					// The quad is square. Its side is the orthographic size cast to int and then
					// doubled, so a size of 2.5 gives (int)2.5*2 = 4. The material is assigned
					// first because CreateMesh reads this renderer's bounds.
					_meshFilt.mesh = CreateMesh ((int)_cameraForScreenShot.orthographicSize*2, (int)_cameraForScreenShot.orthographicSize*2, _meshRend, "new_Mesh" );
				}
				Finish();
			}
		}

		/// <summary>
		/// The camera's target texture is cleared after this returns; the depth texture
		/// mode is reset to None.
		/// </summary>
		private Texture2D GettingPicture(){
			_cameraForScreenShot.depthTextureMode = DepthTextureMode.Depth;
			_cameraForScreenShot.clearFlags = CameraClearFlags.SolidColor;
			GL.Clear(true, true, Color.clear, 32.0f);
			GL.Clear(false, true, _cameraForScreenShot.backgroundColor);
			GL.Clear(true, false, Color.black);
			_cameraForScreenShot.clearStencilAfterLightingPass = true;
			RenderTexture renderTexture = new RenderTexture(_width, _height, 32, RenderTextureFormat.Default);
			// Making the new texture both active and the camera target lets Render draw into it,
			// and ReadPixels below copies from the active texture.
			RenderTexture.active = renderTexture;
			_cameraForScreenShot.targetTexture = renderTexture;
			_cameraForScreenShot.Render();
			Texture2D screenShot = new Texture2D(_width, _height, TextureFormat.RGBA32, false);
			screenShot.anisoLevel = 0;
			screenShot.wrapMode = TextureWrapMode.Clamp;
			// Copies the full _width by _height area of the active render texture into the
			// Texture2D, and Apply uploads the pixels.
			screenShot.ReadPixels(new Rect(0, 0, _width, _height), 0, 0);
			screenShot.Apply();
			// The camera and the active slot are unbound before the render texture is destroyed,
			// so neither is left pointing at it.
			_cameraForScreenShot.targetTexture = null;
			RenderTexture.active = null;
			UnityEngine.Object.Destroy(renderTexture);
 			GL.Clear(true, true, Color.clear, 24.0f);
			_cameraForScreenShot.depthTextureMode = DepthTextureMode.None;
			return screenShot;
		}
		/// <summary>
		/// Builds a four-vertex quad of width by height centred on the renderer's bounds centre.
		/// The corners run bottom-left, top-left, top-right, bottom-right, matching the UVs, and
		/// the two triangles are 0,1,2 and 0,2,3. For width 4, height 4 and centre (1,0,0), the
		/// corners span (-1,-2) to (3,2).
		/// </summary>
		private Mesh CreateMesh(int width, int height, MeshRenderer meshRnd, string name = "new_Mesh")
		{
			Mesh m = new Mesh();
			m.name =  name;
 
			Rect r = new Rect(0,0, width, height);
			Bounds bnd = meshRnd.bounds;
			Vector2 centerOffset = bnd.center;	
			centerOffset = new Vector2(0.5f,0.5f);
			if(bnd.center.x != 0){
				centerOffset.x = 0.5f + (0.5f * bnd.center.x) / bnd.size.x;
			}
			if(bnd.center.y != 0){
				centerOffset.y = 0.5f + (0.5f * bnd.center.y) / bnd.size.y;
			}
			Vector2 _size = new Vector2(width, height);
			Vector2[] _uv;
			Vector3[] _vec;
			_uv = new Vector2[] 
			{ 
				new Vector2(0,0),
				new Vector2(0,1),
				new Vector2(1,1),
				new Vector2(1,0)
			};
			_vec = new Vector3[]
			{
				_size * new Vector2(-0.5f, -0.5f),
					new Vector2(-_size.x*0.5f,_size.y*0.5f),
					_size * new Vector2(0.5f, 0.5f),
					new Vector2(_size.x*0.5f,-_size.y*0.5f)
			};
			for(int i=0; i<4; i++){
				_vec[i] +=  	bnd.center;
			}
			int[] temtri = { 0,1,2,0,2,3};
			m.vertices = _vec;
			m.uv = _uv;
			m.triangles = temtri;
			return m;
		}

	}
}
