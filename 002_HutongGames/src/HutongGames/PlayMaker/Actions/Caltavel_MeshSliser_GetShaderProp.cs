/*
 * Turns a material's cut settings into the two points where the cut line meets the edges of the
 * mesh bounds, both as 0..1 fractions and in world space. It reads _PosScale, whose x and y act as
 * an offset from the mesh centre, and _Angle, and stores the angle mod 180. Horizontal and
 * vertical lines are handled before the general slope is solved. Objects that already carry the
 * piece shader set by the slicer are skipped.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Mesh_Sliser")]
    public class Caltavel_MeshSliser_GetShaderProp : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmVector2 point1;
        public FsmVector2 point2;
        public FsmVector3 p1;
        public FsmVector3 p2;
        public FsmFloat alpha;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);
            Material mat = go.GetComponent<Renderer>().material;
            if (mat.shader.name == "BelderoUber/RGBA/TC/Blend: Alpha")
            {
                Finish();
                return;
            }
            Vector4 vec = mat.GetVector("_PosScale");
            // The angle is in degrees; e.g. 225 becomes 45, and -30 stays -30 because C# % keeps
            // the sign.
            float angle = (mat.GetFloat("_Angle")) % 180;
            alpha.Value = angle;

            Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
            Vector2 min = mesh.bounds.min;
            Vector2 max = mesh.bounds.max;
            //Горизонт
            if (angle == 0)
            {
                // A horizontal cut sits at 0.5 plus offset over height; e.g. vec.y 0.5 on a mesh 2
                // tall gives y 0.75.
                point1.Value = new Vector2(0, 0.5f + vec.y / (max.y - min.y));
                point2.Value = new Vector2(1, 0.5f + vec.y / (max.y - min.y));
                Finish();
            }

            //вертикаль
            if (angle == 90)
            {
                point1.Value = new Vector2(0.5f + vec.x / (max.x - min.x), 1);
                point2.Value = new Vector2(0.5f + vec.x / (max.x - min.x), 0);
                Finish();
            }
            //Остальные
            float tangens = Mathf.Tan((angle / 180) * 3.14159f);

            // x1b and x2b are where the line through the offset point meets the bottom and top
            // edges, and y1b and y2b where it meets the left and right edges, each as a fraction
            // of the side. E.g. 45 degrees through the centre of a 2 by 2 mesh gives x1b 0 and x2b
            // 1, so the side branches choose (0,0) and (1,1).
            float x1b = 0, x2b = 0, y1b = 0, y2b = 0;
            float dx = max.x - min.x;
            float dy = max.y - min.y;
            x1b = (vec.x + dx / 2 - (vec.y + dy / 2) / tangens) / dx;
            x2b = (vec.x + dx / 2 + (dy / 2 - vec.y) / tangens) / dx;
            y1b = (vec.y + dy / 2 - (vec.x + dx / 2) * tangens) / dy;
            y2b = (vec.y + dy / 2 + (dx / 2 - vec.x) * tangens) / dy;
            // A crossing counts only when it falls strictly inside the edge, otherwise the side
            // edge is used; for a negative slope the y values 0 and 1 paired with x1b and x2b are
            // swapped.
            if (tangens > 0)
            {
                if (x1b > 0 && x1b < 1) { point1.Value = new Vector2(x1b, 0); }
                else { point1.Value = new Vector2(0, y1b); }
                if (x2b > 0 && x2b < 1) { point2.Value = new Vector2(x2b, 1); }
                else { point2.Value = new Vector2(1, y2b); }
            }
            else
            {
                if (x1b > 0 && x1b < 1) { point1.Value = new Vector2(x1b, 1); }
                else { point1.Value = new Vector2(0, y1b); }
                if (x2b > 0 && x2b < 1) { point2.Value = new Vector2(x2b, 0); }
                else { point2.Value = new Vector2(1, y2b); }
            }

            // Converts back to world space by scaling with lossyScale and adding the position;
            // rotation is not applied.
            Vector2 vectorP1 = min;
            vectorP1.x += (max.x - min.x) * point1.Value.x;
            vectorP1.y += (max.y - min.y) * point1.Value.y;
            vectorP1.x *= go.transform.lossyScale.x;
            vectorP1.y *= go.transform.lossyScale.y;
            p1.Value = go.transform.position + (Vector3)vectorP1;


            Vector2 vectorP2 = min;
            vectorP2.x += (max.x - min.x) * point2.Value.x;
            vectorP2.y += (max.y - min.y) * point2.Value.y;
            vectorP2.x *= go.transform.lossyScale.x;
            vectorP2.y *= go.transform.lossyScale.y;
            p2.Value = go.transform.position + (Vector3)vectorP2;
            Finish();
        }
    }
}
