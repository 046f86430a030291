/*
 * Computes a resting point LorryPosR and a start point StartLorryPosR for a lorry slot from the
 * main orthographic camera, with IndexXR choosing the column and IndexYR the row. The start point
 * lies past the view's right edge by the orthographic size, at the slot's height and depth. Level
 * 3 spaces columns a quarter of the view apart, starting an eighth in; other levels space them by
 * the view width divided by 2.5.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public class LorrysPosRight : FsmStateAction {

        public FsmInt LevelR;
        public FsmInt IndexXR;
        public FsmInt IndexYR;

        public FsmVector3 LorryPosR;
        public FsmVector3 StartLorryPosR;

        public LorrysPosRight() {
        }

        public override void OnEnter () 
        {
            if (LevelR.Value == 3)
            {
                LorryPosR.Value = Vector3.zero;
                StartLorryPosR.Value = Vector3.zero;
                var halfHeight = Camera.main.orthographicSize;
                var aspect = Camera.main.aspect;
                var tempIndextx = IndexXR.Value + 1;
                var tempIndexty = IndexYR.Value + 1;
                var viewWidth = aspect * halfHeight * 2;
                var viewHeight = halfHeight * 2;
                var xKoef = Camera.main.transform.position.x + (halfHeight * aspect) + halfHeight;
                // With orthographic size 5, aspect 2 and camera x 0 (a view 20 wide), level 3
                // column 0 rests at -10 + 2.5 + 5 = -2.5 and column 1 rests at 2.5.
                var x2Koef = Camera.main.transform.position.x - (halfHeight * aspect) + viewWidth / 8 + viewWidth / 4 * tempIndextx;
                // Rows step up by a twelfth of the view height from a quarter up, so row 0 with
                // camera y 0 lands at -5 + 2.5 + 10/12 ≈ -1.67.
                var yKoef = Camera.main.transform.position.y - halfHeight + viewHeight / 4 + viewHeight / 12 * tempIndexty;
                LorryPosR.Value = new Vector3(x2Koef, yKoef, -300 + tempIndextx * -100);
                StartLorryPosR.Value = new Vector3(xKoef, yKoef, -300 + tempIndextx * -100);
            }
            else
            {
                LorryPosR.Value = Vector3.zero;
                StartLorryPosR.Value = Vector3.zero;
                var halfHeight = Camera.main.orthographicSize;
                var aspect = Camera.main.aspect;
                var tempIndextx = IndexXR.Value + 1;
                var tempIndexty = IndexYR.Value + 1;
                var viewWidth = aspect * halfHeight * 2;
                var viewHeight = halfHeight * 2;
                var xKoef = Camera.main.transform.position.x + halfHeight * aspect + halfHeight;
                var x2Koef = Camera.main.transform.position.x - (halfHeight * aspect) + viewWidth / 2.5f * tempIndextx;
                var yKoef = Camera.main.transform.position.y - halfHeight + viewHeight / 4 + viewHeight / 12 * tempIndexty;
                LorryPosR.Value = new Vector3(x2Koef, yKoef, -300 + tempIndextx * -100);
                StartLorryPosR.Value = new Vector3(xKoef, yKoef, -300 + tempIndextx * -100);
            }
        }
    }
}
