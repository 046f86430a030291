using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    //  =====================================
    #region Nested classes.

    /// <summary>
    /// Solves the problem with the loss of shaders by UI elements, when the prefab is loaded from AssetBundle.
    /// This problem takes place on iOS with 5.5x version of Unity (probably tied to the OpenGL ES 2.0).
    /// </summary>
    public class ReApplyShadersBehaviour : MonoBehaviour
    {
        //  - - - - - - - - - - - - - - - - - -
        #region Private methods.

        private void Apply()
        {
            var rendererArr = this.GetComponentsInChildren<Renderer>(true);

            foreach (var renderer in rendererArr)
            {
                var materials = renderer.sharedMaterials;
                // Names are stored by material index, so null slots keep a null entry and are
                // skipped in both passes.
                var rememberedShaders = new string[materials.Length];

                // First, remember all shaders.
                for (int mIndex = 0; mIndex < materials.Length; mIndex++)
                {
                    if (materials[mIndex] != null)
                    {
                        rememberedShaders[mIndex] = materials[mIndex].shader.name;
                    }
                }

                // Then, apply found shaders. Validity of data only by this order!
                for (int mIndex = 0; mIndex < materials.Length; mIndex++)
                {
                    if (materials[mIndex] != null)
                    {
                        // Shader.Find returns null if no shader with that name is available in the
                        // build.
                        materials[mIndex].shader = Shader.Find(rememberedShaders[mIndex]);
                    }
                }
            }

            // The shader pass runs only once, on Start; the component then removes itself.
            Destroy(this); // This component no longer needed.
        }

        //---- Unity API.

        private void Start() { Apply(); }

        #endregion
    }

    #endregion
    //  =====================================
}
