/*
 * On enable, captures the object and its children into a texture with a temporary orthographic
 * camera, then replaces the object's look with one quad showing that texture. It grows bounS from
 * every renderer in the hierarchy, moves the object to the origin and onto the RenderLayer layer,
 * and renders. It then reads the pixels into a Texture2D, destroys the camera and render texture,
 * and builds a mesh sized to the captured area. Finally it restores the layer and position. Only
 * an object named GOLOVA has its whole hierarchy moved onto the layer, and its children are
 * destroyed after the capture.
 */
using UnityEngine;

public class RZ_RenderTexture:MonoBehaviour{ 
	public string RenderLayer; 
	public bool disable; 
	public bool recursive; 
	private GameObject go; 
	private Bounds bounS; 
	private int layerIndex; 
	private Vector3 startPos; 
	/// <summary>
	/// Widens bounS in x and y only, to include this object's renderer bounds; z is left unchanged.
	/// bounS starts as a zero-size box at the origin, so it always contains the origin. For
	/// example, a renderer spanning x 2..6 gives bounS x 0..6.
	/// </summary>
	void GetBounds(GameObject obj){ 

			if( obj.GetComponent<Renderer>()){ 
				if(obj.GetComponent<Renderer>().material != null && obj.GetComponent<Renderer>().material.mainTexture != null){ 
					obj.transform.GetComponent<Renderer>().material.mainTexture.wrapMode = TextureWrapMode.Clamp; 
				} 
				Bounds rend =  obj.GetComponent<Renderer>().bounds;
				if(bounS.max.x< rend.max.x){ 
					bounS.SetMinMax(new Vector3(bounS.min.x, bounS.min.y,bounS.min.z),new Vector3(rend.max.x, bounS.max.y,bounS.max.z)); 
				} 
				if(bounS.min.x > rend.min.x){ 
					bounS.SetMinMax(new Vector3(rend.min.x, bounS.min.y,bounS.min.z),new Vector3(bounS.max.x, bounS.max.y,bounS.max.z)); 
				} 
				if(bounS.max.y< rend.max.y){ 
					bounS.SetMinMax(new Vector3(bounS.min.x, bounS.min.y,bounS.min.z),new Vector3(bounS.max.x, rend.max.y,bounS.max.z)); 
				} 
				if(bounS.min.y > rend.min.y){ 
					bounS.SetMinMax(new Vector3(bounS.min.x, rend.min.y,bounS.min.z),new Vector3(bounS.max.x, bounS.max.y,bounS.max.z)); 
				} 
			} 

	} 

	void RecursiveGetBounds(GameObject obj){ 
		GetBounds(obj); 
		for (int i=0; i<obj.transform.childCount;i++){ 
			RecursiveGetBounds(obj.transform.GetChild(i).gameObject); 
		} 
	} 
	void RecursiveSetLayer(GameObject obj, string RenderLayer){ 
		obj.layer = LayerMask.NameToLayer(RenderLayer); 
		for (int i=0; i<obj.transform.childCount;i++){ 
			RecursiveSetLayer(obj.transform.GetChild(i).gameObject, RenderLayer); 
		} 
	}
	void RecursiveSetLayer(GameObject obj, int RenderLayer){ 
		obj.layer = RenderLayer; 
		for (int i=0; i<obj.transform.childCount;i++){ 
			RecursiveSetLayer(obj.transform.GetChild(i).gameObject, RenderLayer); 
		} 
	} 

	void OnEnable(){ 
		if(this.gameObject.GetComponent<MeshRenderer>() == null){ 
			this.gameObject.AddComponent<MeshRenderer>(); 
		} 
		if(this.gameObject.GetComponent<MeshFilter>() == null){ 
			this.gameObject.AddComponent<MeshFilter>(); 
		} 
		startPos = this.gameObject.transform.position; 
		// With the object at the origin, the bounds gathered next and the camera placed from them
		// are in origin-relative coordinates; startPos is put back at the end.
		this.gameObject.transform.position = new Vector3(0,0,0); 
		if(RenderLayer == null){ 
			RenderLayer = "RendTex"; 
		} 
		bounS = new Bounds(); 
		RecursiveGetBounds(gameObject); 
		layerIndex = gameObject.layer; 
		if(this.gameObject.name == "GOLOVA"){ 
			RecursiveSetLayer(this.gameObject,  RenderLayer); 
		}else{ 
			this.gameObject.layer = LayerMask.NameToLayer(RenderLayer); 
		} 
		go = new GameObject(); 
		go.name = "rendCamFor" + this.transform.name + UnityEngine.Random.Range(-9000,9000); 
		go.AddComponent<Camera>(); 
		go.layer = LayerMask.NameToLayer(RenderLayer); 
		// The camera sits 1000 units behind the bounds centre on z. With the near plane at 300 and
		// the far plane at 100000, it sees z from -700 to 99000, since the centre's z stays 0.
		go.transform.localPosition = bounS.center + new Vector3(0,0,-1000); 
		float wid = (bounS.max-bounS.min).x; 
		float hgt = (bounS.max-bounS.min).y; 
		Camera cam = go.GetComponent<Camera>(); 
		cam.backgroundColor = new Color (0.63f,0.63f,0.63f,0); 
		cam.orthographic = true; 
		// The orthographic view is fitted to the bounds. For example, bounds of 200 by 100 give
		// size 50 and aspect 2.
		cam.orthographicSize = hgt/2; 
		cam.aspect = wid/hgt; 
		// Only the RenderLayer layer is drawn, which is why the object was moved onto it above.
		cam.cullingMask = 1<<LayerMask.NameToLayer(RenderLayer); 
		cam.clearFlags = CameraClearFlags.SolidColor; 
		cam.nearClipPlane = 300; 
		cam.farClipPlane = 100000; 
		cam.backgroundColor = new Color (0,0,0,0); 
		// One pixel per world unit of the bounds, truncated to int.
		RenderTexture renT = new RenderTexture((int)wid,(int)hgt, 32, RenderTextureFormat.Default); 
		RenderTexture.active  = renT; 
		renT.name = "NewRenTex" + this.transform.name + UnityEngine.Random.Range(-9000,9000); 
		cam.targetTexture = renT; 
		cam.Render();
        Texture2D screenShot = new Texture2D(cam.targetTexture.width, cam.targetTexture.height, TextureFormat.ARGB32, false);
        screenShot.anisoLevel = 0;
        screenShot.wrapMode = TextureWrapMode.Clamp;
        // Copies the whole render texture, which is the active one, into screenShot before the
        // camera and texture are torn down.
        screenShot.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0, false);
        screenShot.Apply();
        RenderTexture.active = null;
        cam.targetTexture = null;
        renT.Release();
        Destroy(renT);

        Destroy(cam.gameObject);
        MeshRenderer mRend = this.gameObject.GetComponent<MeshRenderer>();
        mRend.material = new Material(Shader.Find("BelderoUber/RGBA/TC/Blend: Alpha"));
        mRend.material.mainTexture = screenShot;
        MeshFilter mFilt = this.gameObject.GetComponent<MeshFilter>();
        Mesh m = new Mesh();
        m.name = screenShot.name + "_Mesh";
        Rect r = new Rect(0, 0, screenShot.width, screenShot.height);
        Bounds bnd = GetComponent<Renderer>().bounds;
        Vector2 centerOffset = bnd.center;
        centerOffset = new Vector2(0.5f, 0.5f);
        if (bnd.center.x != 0)
        {
            centerOffset.x = 0.5f + (0.5f * bnd.center.x) / bnd.size.x;
        }
        if (bnd.center.y != 0)
        {
            centerOffset.y = 0.5f + (0.5f * bnd.center.y) / bnd.size.y;
        }
        float _sizeX = wid;
        // The quad is divided by lossyScale so that its world size equals the captured area once
        // the object's scale is applied.
        Vector2 _size = new Vector2(_sizeX / gameObject.transform.lossyScale.x, hgt /this.gameObject.transform.lossyScale.y);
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
        for (int i = 0; i<4; i++)
        {
            // Moves each corner by the bounds centre; the object's position is still the origin at
            // this point.
            _vec[i] += bounS.center - this.gameObject.transform.position;
        }
        int[] temtri = { 0, 1, 2, 0, 2, 3};
        m.vertices = _vec;
        m.uv = _uv;
        m.triangles = temtri;
        mFilt.mesh = m; 
		// With disable set, the quad is still built but its renderer is turned off.
		if(disable){ 
			this.gameObject.GetComponent<Renderer>().enabled = false; 
		} 
		// The children were baked into the texture, so for GOLOVA they are destroyed once the
		// layer is restored.
		if(this.gameObject.name == "GOLOVA"){ 
			RecursiveSetLayer(this.gameObject, layerIndex); 
			foreach(Transform t in this.gameObject.transform){ 
				Destroy(t.gameObject); 
			} 
		}else{ 
			this.gameObject.layer = layerIndex; 
		} 
		this.gameObject.transform.position = startPos; 
	} 

}
