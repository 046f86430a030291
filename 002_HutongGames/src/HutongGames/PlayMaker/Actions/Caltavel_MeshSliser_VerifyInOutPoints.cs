/*
 * Checks whether an input segment, given as view fractions from inX, inY to outX, outY, cuts the
 * owner's mesh close to the expected line point1–point2. Both ends are mapped to world space as if
 * the main orthographic camera were centred on the origin, then to 0..1 over the renderer's
 * bounds. The segment is then extended to the edges of that unit square. The action stores the
 * extended ends and their midpoint, then fires goodResult if each end lies near a different
 * expected point, in either order, and badResult otherwise.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Mesh_Sliser")]
    public class Caltavel_MeshSliser_VerifyInOutPoints : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmVector2 point1;
        public FsmVector2 point2;
        public FsmFloat inX, inY, outX, outY;
        public FsmFloat maxNormalizzedDistance;
        public FsmVector2 storeIn;
        public FsmVector2 storeOut;
        public FsmVector2 storeCenter;
        public FsmEvent goodResult;
        public FsmEvent badResult;

        private Vector2 center;
        private Vector2 pIn;
        private Vector2 pOut;
        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);
            center = (point1.Value + point2.Value) / 2;

            //получаем границы камеры и самого предмета
            Renderer r = go.GetComponent<MeshRenderer>();
            Vector3 min = r.bounds.min;
            Vector3 max = r.bounds.max;

            float wallH = Camera.main.orthographicSize;
            float wallW = wallH * Camera.main.aspect;
            //переводим точки на предмете в точки на экране
            float valX = inX.Value * wallW * 2 - wallW;
            valX = (valX-min.x) / (max.x - min.x);
            float valY = inY.Value * wallH * 2 - wallH;
            valY = (valY - min.y) / (max.y - min.y);
            pIn = new Vector2(valX, valY);
            valX = outX.Value * wallW * 2 - wallW;
            valX = (valX - min.x) / (max.x - min.x);
            valY = outY.Value * wallH * 2 - wallH;
            valY = (valY - min.y) / (max.y - min.y);
            pOut = new Vector2(valX, valY);

            // wallW and wallH are reused here as the segment's direction in normalised units.
            wallW = pOut.x - pIn.x;
            wallH = pOut.y - pIn.y;
            if (wallW == 0)
            {
                pIn = new Vector2(pIn.x, 0);
                pOut = new Vector2(pOut.x, 1);
                Finish();
            }
            else if (wallH == 0)
            {
                pIn = new Vector2(0, pIn.y);
                pOut = new Vector2(1, pOut.y);
            }
            else
            {
                float tg = wallH / wallW;
                float x1b = 0, x2b = 0, y1b = 0, y2b = 0;
                wallW = 1;
                wallH = 1;
                // The line is solved through the segment midpoint, taken relative to the unit
                // square's centre, and its crossings are picked with the same strictly-inside edge
                // test.
                Vector2 center2 = (pIn + pOut - Vector2.one)/2;
                x1b = (center2.x + wallW / 2 - (center2.y + wallH / 2) / tg) / wallW;
                x2b = (center2.x + wallW / 2 + (wallH / 2 - center2.y) / tg) / wallW;
                y1b = (center2.y + wallH / 2 - (center2.x + wallW / 2) * tg) / wallH;
                y2b = (center2.y + wallH / 2 + (wallW / 2 - center2.x) * tg) / wallH;
                if (tg > 0)
                {
                    if (x1b > 0 && x1b < 1) { pIn = new Vector2(x1b, 0); }
                    else { pIn = new Vector2(0, y1b); }
                    if (x2b > 0 && x2b < 1) { pOut = new Vector2(x2b, 1); }
                    else { pOut = new Vector2(1, y2b); }
                }
                else
                {
                    if (x1b > 0 && x1b < 1) { pIn = new Vector2(x1b, 1); }
                    else { pIn = new Vector2(0, y1b); }
                    if (x2b > 0 && x2b < 1) { pOut = new Vector2(x2b, 0); }
                    else { pOut = new Vector2(1, y2b); }
                }
            }
            storeIn.Value = pIn;
            storeOut.Value = pOut;
            storeCenter.Value = (pIn + pOut) / 2;

            float norm = maxNormalizzedDistance.Value;
            // Either pairing passes, but both distances in that pairing must be strictly below the
            // limit.
            if ((pIn - point1.Value).magnitude < norm && (pOut - point2.Value).magnitude < norm || (pIn - point2.Value).magnitude < norm && (pOut - point1.Value).magnitude < norm)
            {
                Fsm.Event(goodResult);
            }
            else
            {
                Fsm.Event(badResult);
            }
            Finish();
        }
    }
}
