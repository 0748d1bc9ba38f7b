// Stand-in for Unity's ParticleSystem: no particles are made; the system keeps its settings. Its main module is
// a struct that holds the system and writes each setting through to it, as Unity's does.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        MinMaxGradient m_startColor = new MinMaxGradient(Color.white);

        public MainModule main => new MainModule(this);
        public int particleCount { get; private set; }
        public void Emit(int count) { particleCount += count; }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor
            {
                get { return system.m_startColor; }
                set { system.m_startColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
