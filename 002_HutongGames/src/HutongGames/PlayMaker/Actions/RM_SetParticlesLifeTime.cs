/*
 * Sets the remaining lifetime of every particle alive in the owner's ParticleSystem to lifetime,
 * then finishes. Particles emitted later are not affected.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Parochki")]
	public class RM_SetParticlesLifeTime : FsmStateAction
	{
		
		public FsmOwnerDefault own;
		public FsmFloat lifetime=new FsmFloat();
		GameObject _go;
		ParticleSystem _ps;
		
		ParticleSystem.Particle[] particles;
		
		public override void OnEnter()
		{
			_go=Fsm.GetOwnerDefaultTarget(own);
			_ps=_go.GetComponent<ParticleSystem>();
			
			// The buffer is sized to the live count, so GetParticles fills it exactly and
			// SetParticles writes them all back.
			particles=new ParticleSystem.Particle[_ps.particleCount];
			_ps.GetParticles(particles);
			
			for (int i=0; i<particles.Length;i++)
				particles[i].remainingLifetime = lifetime.Value;
			
			_ps.SetParticles (particles,particles.Length);
			Finish();
		}
	}
}
