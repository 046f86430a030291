/*
 * Compares the owner mesh's height-to-width ratio against a threshold, using the inverse ratio
 * when reverse is set, and sends height or width accordingly. For a head, the measured box is
 * widened to include the first child of a sibling named HAIR_CONTROL, and half the added height is
 * stored in headDeltaSize. Any failure while finding the hair resets that delta to zero.
 */
using UnityEngine;
using System;

using HutongGames.PlayMaker;
using UnityEngine.Serialization;

namespace HutongGames.PlayMaker.Actions
{
    public class AN_COO_GetTExtureAspect : FsmStateAction
    {

        public FsmOwnerDefault owner;
        public FsmGameObject destination;
        public FsmFloat aspect;

        public FsmFloat headDeltaSize;

        private GameObject _go;
        public FsmBool reverse;

        public FsmBool isHead;

        public FsmEvent height;
        public FsmEvent width;
        public override void OnEnter()
        {
            _go = Fsm.GetOwnerDefaultTarget(owner);


            float boxHeight;


                // Sizes come from the mesh's local bounds, so the object's scale does not change
                // the ratio.
                boxHeight = _go.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;

            float boxWidth;


                boxWidth = _go.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
         


            if (isHead.Value)
            {
                try
                {
                    // Find returns null when HAIR_CONTROL is absent, and GetChild throws when it
                    // has no children. Both cases land in the catch, which sets the delta to 0.
                    if (_go.transform.parent.Find("HAIR_CONTROL").GetChild(0) != null)
                    {
                       Transform  hair = _go.transform.parent.Find("HAIR_CONTROL").GetChild(0);
                        if (hair.GetComponent<Renderer>() != null)
                        {


                            // Height becomes the span from the bottom of the head renderer to the
                            // top of the hair, taken in world space and divided by the head's world
                            // scale into the head mesh's units. For example, a head of 2 and a span
                            // of 3 give a delta of 0.5.
                            boxHeight = (hair.GetComponent<Renderer>().bounds.max.y - _go.GetComponent<Renderer>().bounds.min.y) / _go.transform.lossyScale.y;
                            headDeltaSize.Value = (boxHeight - _go.GetComponent<MeshFilter>().sharedMesh.bounds.size.y) / 2;

                            // Width is the larger of the hair and head mesh widths.
                            if (hair.GetComponent<MeshFilter>().sharedMesh.bounds.size.x > _go.GetComponent<MeshFilter>().sharedMesh.bounds.size.x)
                            {
                                boxWidth = hair.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
                            }
                            else
                            {
                                boxWidth = _go.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
                            }
                        }
                        else
                        {
                            headDeltaSize.Value = 0;
                        }
                    }
                    else
                    {
                        headDeltaSize.Value = 0;
                    }
                }
                catch (Exception)
                {
                    headDeltaSize.Value = 0;
                    
                }
            }

            float currAspect;
            if (!reverse.Value)
            {
                // With boxHeight 4 and boxWidth 2 the ratio is 2, or 0.5 when reversed. A ratio at or
                // above aspect sends height and zeroes the delta.
                currAspect = (boxHeight / boxWidth);
            }
            else
            {
                currAspect = (boxWidth / boxHeight);
            }
            // The log reads the grandparent's name, so it is written only when the owner has two ancestors.
            if (_go.transform.parent != null && _go.transform.parent.parent != null)
                Debug.Log(_go.transform.parent.parent.name + " " + currAspect + " " + _go.GetComponent<MeshFilter>().sharedMesh.bounds.size.y + " " + boxHeight + " ");
            if (currAspect >= aspect.Value)
            {
                headDeltaSize.Value = 0;
                if (height == null)
                    Finish();
                Fsm.Event(height);

            }
            else
            {
                if (width == null)
                    Finish();
                Fsm.Event(width);
            }
        }
    }
}
