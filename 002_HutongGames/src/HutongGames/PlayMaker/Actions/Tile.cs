/*
 * On each state entry, shifts the target's main texture offset by minus speed in V and drives the
 * AudioSource on the object named "KATAET". While the target's Y keeps changing, the sound is on
 * at half volume; once Index reaches 40 on entries where Y is unchanged, the sound is switched
 * off. OffSound skips the sound handling but not the texture shift.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public class Tile : FsmStateAction {

        public    FsmOwnerDefault gameObject;
        public    AudioClip       clip;
        public    FsmFloat speed;
        private   GameObject go;
        public    FsmFloat Ypos;
        public    FsmInt  Index;
        public    FsmBool OffSound;
        private   GameObject kataet;
        private   AudioSource skalkaKataet;
    
        public Tile() {
	        
        }

        public override void OnEnter () 
        {
            kataet = GameObject.Find("KATAET");
            skalkaKataet = kataet.GetComponent<AudioSource>();
            

            go = Fsm.GetOwnerDefaultTarget(gameObject);
            var proverka = (Vector2) go.transform.position;
            go.transform.GetComponent<Renderer>().material.mainTextureOffset -= new Vector2(0, speed.Value);
            if (!OffSound.Value)
            {
                // Y is compared exactly with the value stored on the last move. Index is never
                // reset here, so entries without movement add up across moves.
                if (Ypos.Value != proverka.y)
                {
                    skalkaKataet.enabled = true;
                    skalkaKataet.volume = 0.5f;
                    Ypos.Value = proverka.y;
                }
                else
                {
                    Index.Value += 1;
                    if (Index.Value >= 40)
                    {
                        skalkaKataet.enabled = false;
                    }
                }
            }
            
        }
    }
}
