/*
 * Restarts effects whenever this object becomes active. OnEnable reads two inspector flags, then
 * clears and re-enables every particle emitter in its children, resets the first curve animation
 * in its children, or both.
 */
using UnityEngine;

public class FxEnablePlay : MonoBehaviour {
		public bool  particleFx;
		public bool  noParticleFx;
		
		void start () {
		}

		void OnEnable(){
				if(particleFx)							onEmitParticle();
				if(noParticleFx)						playNoParticleFx();
		}

		public void onEmitParticle(){
				ParticleEmitter[] partEmit							=						gameObject.GetComponentsInChildren<ParticleEmitter>();
				foreach(ParticleEmitter getEach					in							partEmit		){
						// Clearing before emitting drops particles left over from the previous
						// activation.
						getEach.ClearParticles();
						getEach.emit									=						true;
				}
		}

		public void offEmitParticle(){
				ParticleEmitter[] partEmit							=						gameObject.GetComponentsInChildren<ParticleEmitter>();
				foreach(ParticleEmitter getEach					in							partEmit		){
						getEach.emit									=						false;
				}
		}

		public void playNoParticleFx(){
				NcCurveAnimation playOnce				=				GetComponentInChildren<NcCurveAnimation>();
				if(playOnce != null)					playOnce.ResetAnimation();
		}
}
