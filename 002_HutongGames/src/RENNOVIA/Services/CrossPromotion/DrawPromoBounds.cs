/*
 * Draws coloured line segments with GL after the camera renders. Outlines must be supplied again
 * every frame, because Update empties the lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class DrawPromoBounds : MonoBehaviour
    {
        #region vars
        /// <summary>
        /// Kept index-aligned with _outlines: entry n colours outline n.
        /// </summary>
        private List<Color> _colors = new List<Color>();
        private List<Vector3[,]> _outlines = new List<Vector3[,]>();
        Material _lineMaterial;
        #endregion

        #region public
        /// <summary>
        /// Null outlines and arrays with no rows are ignored, so colours and outlines stay paired.
        /// </summary>
        public void SetParameters(Vector3[,] newOutlines, Color newcolor)
        {
            if (newOutlines == null)
                return;
            if (_outlines == null)
                return;

            if (newOutlines.GetLength(0) > 0)
            {
                _outlines.Add(newOutlines);
                _colors.Add(newcolor);
            }
        }
        #endregion

        void Start()
        {
            // Without this material OnPostRender draws nothing.
            _lineMaterial = Resources.Load<Material>("UI/CPShaders/cp_preload_M_P_AB");
        }

        void Update()
        {
            // Reset every frame
            _outlines = new List<Vector3[,]>();
            // Only outlines added after this Update and before rendering in the same frame are
            // drawn.
            _colors = new List<Color>();
        }

        /// <summary>
        /// Unity calls OnPostRender only when this component sits on a Camera.
        /// </summary>
        void OnPostRender()
        {
            if (_outlines == null || _lineMaterial == null)
                return;
            _lineMaterial.SetPass(0);
            GL.Begin(GL.LINES);
            for (int o = 0; o < _outlines.Count; o++)
            {
                GL.Color(_colors[o]);
                // Each row i of an outline is one segment, from [i,0] to [i,1].
                for (int i = 0; i < _outlines[o].GetLength(0); i++)
                {
                    GL.Vertex(_outlines[o][i, 0]);
                    GL.Vertex(_outlines[o][i, 1]);
                }
            }
            GL.End();
        }
    }
}
