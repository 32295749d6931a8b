// Stand-in for the Unity engine's ParticleEmitter: a plain data holder; no particle is made or drawn.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public void ClearParticles() { }
	}
}
