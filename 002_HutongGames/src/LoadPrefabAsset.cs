/*
 * Returns a prefab from Resources when one exists at the path. Otherwise it looks in an asset
 * bundle named assetName, either one already loaded or one loaded from
 * StreamingAssets/AssetBundles. It can instantiate the result, and for a bundle prefab it also
 * activates the copy and re-resolves its shaders.
 */
using UnityEngine;

public static class LoadPrefabAsset
{
    public static GameObject LoadPrefabFromBundle(string path, string assetName, bool instantiate = false)
    {
        // Resources.Load runs again on each return path below, so a hit costs two or three loads.
        if (Resources.Load(path) as GameObject != null)
        {
            if (instantiate)
            {
                var obj = GameObject.Instantiate(Resources.Load(path) as GameObject);
                return obj;
            }
            return Resources.Load(path) as GameObject;
        }
        else
        {
            // Only an empty string becomes "pers"; null is not replaced.
            if (assetName == string.Empty)
            {
                assetName = "pers";
            }
            string linkbundle = "/AssetBundles/" + assetName;
            AssetBundle myLoadedAssetBundle = null;
            // If several loaded bundles share the name, the last one in the list is used.
            foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles())
            {
                if (bundle.name.Equals(assetName))
                {
                    myLoadedAssetBundle = bundle;
                }
            }
            if (myLoadedAssetBundle == null)
            {
                myLoadedAssetBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + linkbundle);
            }
            string path3D = string.Empty;
            foreach (var assetname in myLoadedAssetBundle.GetAllAssetNames())
            {
            	
                // "Prefabs/Food/Apple" becomes "food/apple.prefab", which matches either that
                // exact name or a path such as "assets/x/food/apple.prefab"; the path's own case
                // is lowered to match bundle names.
                string wanted = path.Replace("Prefabs/", string.Empty).ToLower() + ".prefab";
                if (assetname == wanted || assetname.EndsWith("/" + wanted))
                {
					path3D = assetname;
                    break;
                }
            }
			AssetBundleRequest asyncAssetLoadRequest = myLoadedAssetBundle.LoadAssetAsync(path3D, typeof(GameObject)); 
            {
                // Reading asset before the request is done makes Unity finish the load
                // synchronously, so this call blocks until the prefab is loaded.
                var prefab = asyncAssetLoadRequest.asset as GameObject;
                if (instantiate)
                {
                    var obj = GameObject.Instantiate(prefab);
                    obj.SetActive(true);
                    Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                    foreach (Renderer render in renderers)
                    {
                        // Accessing material gives each renderer its own material instance, and
                        // the shader is swapped for the project's shader of the same name.
                        render.material.shader = Shader.Find(render.material.shader.name);
                    }
                    return obj;
                }

                Debug.Log(asyncAssetLoadRequest);

                return prefab;
            }
        }
    }
}
