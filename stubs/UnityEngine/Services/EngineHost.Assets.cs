// Stand-in only: the player loop's side of assets: a hierarchy taken out of the scene (a prefab) and the test whether an object is in the scene.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Takes a hierarchy out of the scene: Find, the frame loop and FindObjectsOfType no longer see it; Instantiate clones it back in.</summary>
        internal static void TakeOutOfScene(GameObject go)
        {
            gameObjects.Remove(go);
            foreach (Transform child in go.transform) TakeOutOfScene(child.gameObject);
        }
    }
}
