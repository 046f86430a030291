/*
 * Pins up to four objects to the corners of the main camera's orthographic view, offset inward by
 * half their collider size plus a per-corner indent, once or every frame. The view's half-height
 * is orthographicSize and its half-width is that times aspect, and each object's localPosition is
 * set from those extents. At an aspect of 2 or wider the top corners are pulled in to 80% of the
 * half-width. Setting SetSpecifyIntentFor2to1 then swaps each corner's horizontal indent for
 * SpecifyIntent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Parochki")]
    public class RM_PositionGUIElements : FsmStateAction
    {
        /// <summary>
        /// Only takes effect when the camera aspect is at least 2. It then replaces every corner's
        /// horizontal indent with SpecifyIntent, while vertical offsets still use the corner
        /// indents.
        /// </summary>
        public FsmBool SetSpecifyIntentFor2to1;

        public FsmFloat SpecifyIntent;

        [ActionSection("Left top element")]
        public FsmOwnerDefault leftTop;

        public FsmFloat leftTopIndent;

        [ActionSection("Right top element")]
        public FsmOwnerDefault rightTop;

        public FsmFloat rightTopIndent;

        [ActionSection("Left bottom element")]
        public FsmOwnerDefault leftBottom;

        public FsmFloat leftBottomIndent;

        [ActionSection("Right bottom element")]
        public FsmOwnerDefault rightBottom;

        public FsmFloat rightBottomIndent;

        private GameObject _leftTop;
        private GameObject _rightTop;
        private GameObject _leftBottom;
        private GameObject _rightBottom;

        private float _ortSize;
        private float _height;
        private float _aspect;
        private float _width;

        private Vector3 _leftTopColliderSize;
        private Vector3 _rightTopColliderSize;
        private Vector3 _leftBottomColliderSize;
        private Vector3 _rightBottomColliderSize;

        public FsmBool everyFrame;

        /// <summary>
        /// The defaults put the left-top corner on the FSM owner and leave the other three to be
        /// pointed at specific objects.
        /// </summary>
        public RM_PositionGUIElements()
        {
            leftTop = new FsmOwnerDefault
            {
                OwnerOption = OwnerDefaultOption.UseOwner
            };
            leftTopIndent = new FsmFloat
            {
                UseVariable = true
            };
            rightTop = new FsmOwnerDefault
            {
                OwnerOption = OwnerDefaultOption.SpecifyGameObject
            };
            rightTopIndent = new FsmFloat
            {
                UseVariable = true
            };
            leftBottom = new FsmOwnerDefault
            {
                OwnerOption = OwnerDefaultOption.SpecifyGameObject
            };
            leftBottomIndent = new FsmFloat
            {
                UseVariable = true
            };
            rightBottom = new FsmOwnerDefault
            {
                OwnerOption = OwnerDefaultOption.SpecifyGameObject
            };
            rightBottomIndent = new FsmFloat
            {
                UseVariable = true
            };
        }

        /// <summary>
        /// Rebuilds the constructor's defaults for the corners and indents;
        /// SetSpecifyIntentFor2to1, SpecifyIntent and everyFrame are not touched.
        /// </summary>
        public override void Reset()
        {
            leftTopIndent = new FsmFloat
            {
                UseVariable = true
            };
            rightTopIndent = new FsmFloat
            {
                UseVariable = true
            };
            leftBottomIndent = new FsmFloat
            {
                UseVariable = true
            };
            rightBottomIndent = new FsmFloat
            {
                UseVariable = true
            };

            leftTop = new FsmOwnerDefault()
            {
                OwnerOption = OwnerDefaultOption.UseOwner
            };
            rightTop = new FsmOwnerDefault()
            {
                OwnerOption = OwnerDefaultOption.SpecifyGameObject
            };
            leftBottom = new FsmOwnerDefault()
            {
                OwnerOption = OwnerDefaultOption.SpecifyGameObject
            };
            rightBottom = new FsmOwnerDefault()
            {
                OwnerOption = OwnerDefaultOption.SpecifyGameObject
            };
        }

        public override void OnEnter()
        {
            SetButtonPositon();
            if (!everyFrame.Value)
            {
                base.Finish();
            }
        }

        public override void OnUpdate()
        {
            SetButtonPositon();
        }

        /// <summary>
        /// Camera values are read again on every call, so with everyFrame the layout follows
        /// changes to the camera's size or aspect.
        /// </summary>
        private void SetButtonPositon()
        {
            // orthographicSize only describes the visible extents of an orthographic camera, so
            // these positions match the view only for one.
            _height = Camera.main.orthographicSize;
            _aspect = Camera.main.aspect;
            _width = _height * _aspect;

            bool setIntent = _aspect >= 2f && SetSpecifyIntentFor2to1.Value;

            if (leftTop != null)
            {
                _leftTop = base.Fsm.GetOwnerDefaultTarget(leftTop);

                if (_leftTop != null)
                {
                    // The collider size comes from a BoxCollider when there is one, and otherwise
                    // from a BoxCollider2D. Both axes are multiplied by localScale.x alone, so
                    // scale is taken as uniform.
                    if (_leftTop.GetComponent<BoxCollider>() != null)
                    {
                        _leftTopColliderSize = _leftTop.GetComponent<BoxCollider>().size * _leftTop.transform.localScale.x;
                    }
                    else
                    {
                        _leftTopColliderSize = (Vector3)_leftTop.GetComponent<BoxCollider2D>().size * _leftTop.transform.localScale.x;
                    }

                    // Example with orthographicSize 5, a 2 by 1 collider, scale 1 and indent 0.5.
                    // At aspect 2 the half-width is 10 and x = -10*0.8 + 1 + 0.5 = -6.5. At aspect
                    // 1.5 it is 7.5 and x = -7.5 + 1 + 0.5 = -6. In both cases y = 5 - 0.5 - 0.5 =
                    // 4.
                    if (Camera.main.aspect >= 2f)
                    {
                        _leftTop.transform.localPosition = new Vector3(-_width * 0.8f + _leftTopColliderSize.x / 2f + (!setIntent ? leftTopIndent.Value : SpecifyIntent.Value), _height - _leftTopColliderSize.y / 2f - leftTopIndent.Value, 0f);
                        // At wide aspects, a left-top element with exactly one child also moves
                        // that child to a fixed local offset; elements with no children or several
                        // are left alone.
                        if (_leftTop.transform.childCount == 1)
                        {
                            _leftTop.transform.GetChild(0).transform.localPosition = new Vector3(-6f, -15.0f, -0.01f);
                        }
                    }
                    else
                    {
                        _leftTop.transform.localPosition = new Vector3(-_width + _leftTopColliderSize.x / 2f + (!setIntent ? leftTopIndent.Value : SpecifyIntent.Value), _height - _leftTopColliderSize.y / 2f - leftTopIndent.Value, 0f);
                    }
                }
            }

            if (rightTop != null)
            {
                _rightTop = base.Fsm.GetOwnerDefaultTarget(rightTop);

                if (_rightTop != null)
                {
                    if (_rightTop.GetComponent<BoxCollider>() != null)
                    {
                        _rightTopColliderSize = _rightTop.GetComponent<BoxCollider>().size * _rightTop.transform.localScale.x;
                    }
                    else
                    {
                        _rightTopColliderSize = (Vector3)_rightTop.GetComponent<BoxCollider2D>().size * _rightTop.transform.localScale.x;
                    }

                    // Mirrors the left-top case: x is measured in from the right edge, which is
                    // also pulled in to 80% at aspect 2 or wider, and no child is moved.
                    if (Camera.main.aspect >= 2f)
                    {
                        _rightTop.transform.localPosition = new Vector3(_width * 0.8f - _rightTopColliderSize.x / 2f - (!setIntent ? rightTopIndent.Value : SpecifyIntent.Value), _height - _rightTopColliderSize.y / 2f - rightTopIndent.Value, 0f);
                    }
                    else
                    {
                        _rightTop.transform.localPosition = new Vector3(_width - _rightTopColliderSize.x / 2f - (!setIntent ? rightTopIndent.Value : SpecifyIntent.Value), _height - _rightTopColliderSize.y / 2f - rightTopIndent.Value, 0f);
                    }
                }
            }

            // Bottom corners measure y up from -height, so the corner indent raises the element
            // rather than lowering it.
            if (leftBottom != null)
            {
                _leftBottom = base.Fsm.GetOwnerDefaultTarget(leftBottom);

                if (_leftBottom != null)
                {
                    if (_leftBottom.GetComponent<BoxCollider>() != null)
                    {
                        _leftBottomColliderSize = _leftBottom.GetComponent<BoxCollider>().size * _leftBottom.transform.localScale.x;
                    }
                    else
                    {
                        _leftBottomColliderSize = (Vector3)_leftBottom.GetComponent<BoxCollider2D>().size * _leftBottom.transform.localScale.x;
                    }

                    // The bottom-left element uses SpecifyIntent as an inset, like the other
                    // corners. The bottom corners never get the 80% pull-in.
                    _leftBottom.transform.localPosition = new Vector3(-_width + _leftBottomColliderSize.x / 2f + (!setIntent ? leftBottomIndent.Value : SpecifyIntent.Value), -_height + _leftBottomColliderSize.y / 2f + leftBottomIndent.Value, 0f);
                }
            }

            if (rightBottom != null)
            {
                _rightBottom = base.Fsm.GetOwnerDefaultTarget(rightBottom);

                if (_rightBottom != null)
                {
                    if (_rightBottom.GetComponent<BoxCollider>() != null)
                    {
                        _rightBottomColliderSize = _rightBottom.GetComponent<BoxCollider>().size * _rightBottom.transform.localScale.x;
                    }
                    else
                    {
                        _rightBottomColliderSize = (Vector3)_rightBottom.GetComponent<BoxCollider2D>().size * _rightBottom.transform.localScale.x;
                    }

                    // Example with orthographicSize 5, aspect 1.5, a 2 by 1 collider, scale 1 and
                    // indent 0.5: x = 7.5 - 1 - 0.5 = 6 and y = -5 + 0.5 + 0.5 = -4.
                    _rightBottom.transform.localPosition = new Vector3(_width - _rightBottomColliderSize.x / 2f - (!setIntent ? rightBottomIndent.Value : SpecifyIntent.Value), -_height + _rightBottomColliderSize.y / 2f + rightBottomIndent.Value, 0f);
                }
            }
        }
    }
}
