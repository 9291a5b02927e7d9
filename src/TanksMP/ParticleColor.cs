using UnityEngine;

namespace TanksMP
{

    /// <summary>
    ///     Sets the color of all particles included in the particle systems array.
    /// </summary>
    public class ParticleColor : MonoBehaviour
    {
        public ParticleSystem[] particles;

        /// <summary>
        ///     Sets every particle color in the particle systems array. 
        /// </summary>
        public void SetColor(Color color)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                // Only the RGB part is replaced and each system keeps its own alpha. color is a
                // struct parameter, so the caller's value stays unchanged.
                color.a = particles[i].startColor.a;
                particles[i].startColor = color;
            }
        }
    }
}
