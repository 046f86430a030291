/*
 * Makes a particle system draw GO's mesh with GO's material by copying GO's shared mesh and shared
 * material onto the ParticleSystemRenderer, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RZ_motherDayParticle : FsmStateAction
    {
        public override void OnEnter()
        {
            // Shared assets are read, so no per-object material instance is created for GO.
            this.mat = this.GO.Value.GetComponent<MeshRenderer>().sharedMaterial;
            this.mesh = this.GO.Value.GetComponent<MeshFilter>().sharedMesh;
            this.particle.Value.GetComponent<ParticleSystemRenderer>().mesh = this.mesh;
            this.particle.Value.GetComponent<ParticleSystemRenderer>().material = this.mat;
            base.Finish();
        }
        public FsmGameObject GO;
        public FsmGameObject particle;
        private Material mat;
        private Mesh mesh;
    }
}
