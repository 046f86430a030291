/*
 * Places the owner object near the top-right corner of the main camera's orthographic view, then
 * finishes. Its horizontal position is capped at maxWidth and its top inset is chosen by aspect.
 * The half-width is orthographicSize times aspect.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RM_PositioningPreviewButton : FsmStateAction
    {
        public FsmFloat rightIndentX;
        public FsmFloat topIndentY_TOP_Aspect;
        public FsmFloat topIndentY_LOW_Aspect;
        public FsmFloat maxWidth;

        private float _ortSize;
        private float _height;
        private float _aspect;
        private float _width;

        private Vector3 _rightTopColliderSize;

        public RM_PositioningPreviewButton()
        {
            rightIndentX = new FsmFloat
            {
                UseVariable = true
            };
            topIndentY_TOP_Aspect = new FsmFloat
            {
                UseVariable = true
            };
            topIndentY_LOW_Aspect = new FsmFloat
            {
                UseVariable = true
            };
            maxWidth = new FsmFloat
            {
                UseVariable = true
            };
        }

        public override void OnEnter()
        {
            _height = Camera.main.orthographicSize;
            _aspect = Camera.main.aspect;
            _width = _height * _aspect;

            bool aspectTop;
            // Aspects of 1.49 and above use topIndentY_LOW_Aspect; narrower ones, such as 4:3 at
            // about 1.33, use topIndentY_TOP_Aspect.
            if (_aspect >= 1.7f)
            {
                aspectTop = false;
            }
            else if (_aspect >= 1.49f)
            {
                aspectTop = false;
            }
            else
            {
                aspectTop = true;
            }

            if (base.Owner != null)
            {
                // Dividing by 2 gives a half-size, so a 2 by 2 BoxCollider2D at scale 1 yields (1,
                // 1). The owner needs a BoxCollider2D for this to work.
                _rightTopColliderSize = base.Owner.GetComponent<BoxCollider2D>().size * base.Owner.transform.localScale.x / 2f;

                var posX = _width - _rightTopColliderSize.x - rightIndentX.Value;
                // x uses the view's right edge while the half-width is below maxWidth, and
                // maxWidth otherwise. With orthographicSize 5, maxWidth 8, half-size 1 and
                // rightIndentX 0.5, aspect 1.33 gives about 6.67 - 1 - 0.5 = 5.17, and aspect 2
                // gives 8 - 1 - 0.5 = 6.5. The z position is kept.
                base.Owner.transform.localPosition = new Vector3(_width - _rightTopColliderSize.x < maxWidth.Value - _rightTopColliderSize.x ? posX : maxWidth.Value - _rightTopColliderSize.x - rightIndentX.Value, _height - _rightTopColliderSize.y / 2f - (!aspectTop ? topIndentY_LOW_Aspect.Value : topIndentY_TOP_Aspect.Value), base.Owner.transform.localPosition.z);
            }

            base.Finish();
        }
    }
}
