/*
 * Places a lorry slot relative to the main orthographic camera. LorryPos is the slot's resting
 * point, and StartLorryPos is a point at the same height and depth that lies past a side edge of
 * the view by the orthographic size. IndexX picks the column and IndexY the row. Level 3 starts
 * past the left edge and steps columns leftwards from the right; other levels start past the right
 * edge and step columns rightwards from the left.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public class LorrysPos : FsmStateAction {

        public FsmInt Level;
        public FsmInt IndexX;
        public FsmInt IndexY;

        public FsmVector3 LorryPos;
        public FsmVector3 StartLorryPos;

        public LorrysPos() {
        }

        public override void OnEnter () 
        {
            // With orthographic size 5, aspect 2 and camera x 0 (a view 20 wide), column 0 rests
            // at 10 - 2 - 5 = 3 and starts at -10 - 5 = -15.
            if (Level.Value == 3)
            {
                LorryPos.Value = Vector3.zero;
                StartLorryPos.Value = Vector3.zero;
                var halfHeight = Camera.main.orthographicSize;
                var aspect = Camera.main.aspect;
                var tempIndextx = IndexX.Value + 1;
                var tempIndexty = IndexY.Value + 1;
                var viewWidth = aspect * halfHeight * 2;
                var viewHeight = halfHeight * 2;
                var xKoef = Camera.main.transform.position.x - (halfHeight * aspect) - halfHeight;
                var x2Koef = Camera.main.transform.position.x + (halfHeight * aspect) - viewWidth / 10 - viewWidth / 4 * tempIndextx;
                var yKoef = Camera.main.transform.position.y - halfHeight + viewHeight / 4 + viewHeight / 12 * tempIndexty;
                // Depth drops by 100 per column: column 0 sits at -400, column 1 at -500.
                LorryPos.Value = new Vector3(x2Koef, yKoef, -300 + tempIndextx * -100);
                StartLorryPos.Value = new Vector3(xKoef, yKoef, -300 + tempIndextx * -100);
            }
            else
            {
                // Same view: column 0 rests at -10 + 20/2.5 = -2 and starts at 10 + 5 = 15.
                LorryPos.Value = Vector3.zero;
                StartLorryPos.Value = Vector3.zero;
                var halfHeight = Camera.main.orthographicSize;
                var aspect = Camera.main.aspect;
                var tempIndextx = IndexX.Value + 1;
                var tempIndexty = IndexY.Value + 1;
                var viewWidth = aspect * halfHeight * 2;
                var viewHeight = halfHeight * 2;
                var xKoef = Camera.main.transform.position.x + halfHeight * aspect + halfHeight;
                var x2Koef = Camera.main.transform.position.x - (halfHeight * aspect) + viewWidth / 2.5f * tempIndextx;
                var yKoef = Camera.main.transform.position.y - halfHeight + viewHeight / 4 + viewHeight / 12 * tempIndexty;
                LorryPos.Value = new Vector3(x2Koef, yKoef, -300 + tempIndextx * -100);
                StartLorryPos.Value = new Vector3(xKoef, yKoef, -300 + tempIndextx * -100);
            }
            Finish();
        }
    }
}
