/*
 * PlayMaker action that, each time its state is entered, picks one child of the owner whose x
 * position lies within the main camera's horizontal view, avoiding the most recent picks. It
 * outputs that child's first grandchild under "MASK" plus the name of an animation on it. Picks
 * are kept in randIndexes for the life of the action instance, and HasOtherVisibleChild decides
 * how many recent picks can still be avoided. Any exception clears both outputs and logs it, and
 * the action finishes in the same frame.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_START_GetRandomAnim : FsmStateAction
    {
        public FsmGameObject gameObject;
        public FsmString name;
        private Animation anim;
        private int randIndex;
        private List<int> randIndexes = new List<int>();
        public override void OnEnter()
        {
            try
            {
                var camera = Camera.main;
                // For an orthographic camera, orthographicSize times aspect is half the view
                // width. For example, a camera at x 0 with size 5 and aspect 2 gives a view from
                // -10 to 10, with both ends excluded by the checks below.
                float leftX = camera.transform.position.x - camera.orthographicSize * camera.aspect;
                float rightX = camera.transform.position.x + camera.orthographicSize * camera.aspect;
               
                // Picks a random child that lies inside the camera view and differs from the last
                // three picks, or from fewer when there are fewer earlier picks or no child in view
                // differs from all of them. With no child in view the previous pick (at first, the
                // first child) is taken again.
                int recent = Math.Min(randIndexes.Count, 3);
                while (recent > 0 && !HasOtherVisibleChild(recent, leftX, rightX))
                    recent--;
                switch (recent)
                {
                    case 0:
                    while (HasOtherVisibleChild(0, leftX, rightX))
                    {
                        // Random.Range with ints excludes the upper bound. Both here and in
                        // HasOtherVisibleChild the bound is childCount - 2, so the last two
                        // children are never picked.
                        randIndex = Random.Range(0,Owner.transform.childCount-2);
                        if ((Owner.transform.GetChild(randIndex)).transform.position.x > leftX)
                            if ((Owner.transform.GetChild(randIndex)).transform.position.x < rightX)
                                break;
                    }
                    break;
                    case 1:
                    // This loop and the ones after it end because the lowering of recent above
                    // guarantees at least one visible child outside the excluded picks.
                    while (true)
                    {
                        randIndex = Random.Range(0,Owner.transform.childCount-2);
                        if (randIndexes[randIndexes.Count - 1] != randIndex)
                            if ((Owner.transform.GetChild(randIndex)).transform.position.x > leftX)
                                if ((Owner.transform.GetChild(randIndex)).transform.position.x < rightX)
                                    break;
                    }
                    break;
                    case 2:
                    while (true)
                    {
                        randIndex = Random.Range(0,Owner.transform.childCount-2);
                        if (randIndexes[randIndexes.Count - 1] != randIndex)
                            if (randIndexes[randIndexes.Count - 2] != randIndex)
                                if ((Owner.transform.GetChild(randIndex)).transform.position.x > leftX)
                                    if ((Owner.transform.GetChild(randIndex)).transform.position.x < rightX)
                                        break;
                    }
                    break;
                    default:
                    while (true)
                    {
                        randIndex = Random.Range(0,Owner.transform.childCount-2);
                        if (randIndexes[randIndexes.Count - 1] != randIndex)
                            if (randIndexes[randIndexes.Count - 3] != randIndex)
                                if (randIndexes[randIndexes.Count - 2] != randIndex)
                                    if ((Owner.transform.GetChild(randIndex)).transform.position.x > leftX)
                                        if ((Owner.transform.GetChild(randIndex)).transform.position.x < rightX)
                                            break;
                    }
                    break;
                }
                // Every pick is appended and the list is never trimmed, so its last three entries
                // are the history used on the next entry.
                randIndexes.Add(randIndex);
                GameObject levelGameObject = (Owner.transform.GetChild(randIndex)).gameObject.GetChildByName("MASK").transform.GetChild(0).gameObject;
                gameObject.Value = levelGameObject;              
                if ((anim = levelGameObject.GetComponent<Animation>())!=null)
                {
                    // When the Animation holds several states, name ends as the last one
                    // enumerated; with none, name keeps its earlier value.
                    foreach (AnimationState VARIABLE in anim)
                    {
                        name.Value = VARIABLE.name; 
                    }
                }
                
                        
            }
            catch (Exception e)
            {   
                gameObject.Value = null;
                name.Value = string.Empty;
                Debug.LogException(e);
                Finish();
            }
            Finish();

        }

        /// <summary>
        /// A child counts when it lies inside the view and was not among the last recent picks;
        /// LastIndexOf returns -1 for a child never picked. For example, with picks 2, 5, 7 and
        /// recent 2 the bound is 1, so child 5 (last at 1) is excluded and child 2 (last at 0)
        /// counts. With recent 0, every visible child counts.
        /// </summary>
        private bool HasOtherVisibleChild(int recent, float leftX, float rightX)
        {
            for (int i = 0; i < Owner.transform.childCount - 2; i++)
            {
                float x = Owner.transform.GetChild(i).position.x;
                if (randIndexes.LastIndexOf(i) < randIndexes.Count - recent && x > leftX && x < rightX)
                    return true;
            }
            return false;
        }
    }
}
