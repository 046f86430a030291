/*
 * Points the I2 Localize component on the Text object at a new term, doing nothing when the object
 * or the component is missing; the state always finishes at once.
 */
using I2.Loc;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions._GAMES_SCTIPTS.V.V.V
{
    [ActionCategory("V.V.V")]
    public class SetLocalizeTerm : FsmStateAction
    {
        public FsmGameObject Text;
        public string Term;

        public override void OnEnter()
        {
            if (Text.Value && Text.Value.GetComponent<Localize>() != null)
            {
                Text.Value.GetComponent<Localize>().SetTerm(Term);
            }
            Finish();
        }
    }
}
