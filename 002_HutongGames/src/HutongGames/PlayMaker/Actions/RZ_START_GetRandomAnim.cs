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
                // Visible horizontal world bounds of an orthographic camera: centre x plus or
                // minus orthographicSize times aspect.
                float leftX = camera.transform.position.x - camera.orthographicSize * camera.aspect;
                float rightX = camera.transform.position.x + camera.orthographicSize * camera.aspect;
               
                // Picks a random child that lies inside the camera view and differs from the last
                // three picks, or from fewer when there are fewer earlier picks. Each loop repeats
                // until a pick qualifies, so it never ends if no child can qualify.
                switch (randIndexes.Count)
                {
                    case 0:
                    while (true)
                    {
                        // The upper bound of the integer Range is exclusive, so the last two
                        // children are never picked.
                        randIndex = Random.Range(0,Owner.transform.childCount-2);
                        if ((Owner.transform.GetChild(randIndex)).transform.position.x > leftX)
                            if ((Owner.transform.GetChild(randIndex)).transform.position.x < rightX)
                                break;
                    }
                    break;
                    case 1:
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
                // The list grows on every entry and is never trimmed; only its last three entries
                // are checked.
                randIndexes.Add(randIndex);
                // Expects the chosen child to hold a "MASK" child whose first child is the level
                // icon.
                GameObject levelGameObject = (Owner.transform.GetChild(randIndex)).gameObject.GetChildByName("MASK").transform.GetChild(0).gameObject;
                gameObject.Value = levelGameObject;              
                if ((anim = levelGameObject.GetComponent<Animation>())!=null)
                {
                    // Leaves the name of the last state enumerated in the Animation.
                    foreach (AnimationState VARIABLE in anim)
                    {
                        name.Value = VARIABLE.name; 
                    }
                }
                
                        
            }
            catch (Exception)
            {   
                Finish();
            }
            Finish();

        }
    }
}
