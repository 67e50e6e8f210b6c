/*
 * Applies a vortex distortion image effect: on each rendered frame it hands the inherited
 * material, the source and destination textures and its angle, center and radius settings to a
 * shared distortion routine.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Also runs in the editor outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Displacement/Vortex")]
    public class Vortex : ImageEffectBase
    {
        public Vector2 radius = new Vector2(0.4F, 0.4F);
        public float angle = 50;
        public Vector2 center = new Vector2(0.5F, 0.5F);

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            ImageEffects.RenderDistortion(material, source, destination, angle, center, radius);
        }
    }
}
