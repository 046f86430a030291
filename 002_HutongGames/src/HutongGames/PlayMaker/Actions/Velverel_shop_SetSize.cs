/*
 * A PlayMaker action that scales a shop item by a size index and tags it with the matching size
 * name: 0 is Middle, 1 is Big and 2 is Little.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
     public class Velverel_shop_SetSize: FsmStateAction {

        public FsmInt  index;

        public FsmFloat  little;

        public FsmFloat  middle;

        public FsmFloat  big;

        public FsmGameObject go;

        public override void OnEnter()
        {
                  
               // Any other index leaves both the scale and the tag unchanged. The three tags must
               // exist in the project's tag list, or Unity rejects the assignment.
               switch(index.Value)
               {
                  case 0:
                    // The z scale is always 0.01, whatever size is chosen.
                    go.Value.transform.localScale =new Vector3(middle.Value,middle.Value,0.01f);
                    go.Value.tag = "Middle";
                    break;

                  case 1:
                  go.Value.transform.localScale =new Vector3(big.Value,big.Value,0.01f);
                  go.Value.tag = "Big";
                  break;

                  case 2:
                  go.Value.transform.localScale =new Vector3(little.Value,little.Value,0.01f);
                  go.Value.tag = "Little";
                  break;
               }
            Finish();
        }
	}
}
