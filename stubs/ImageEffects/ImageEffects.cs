// Stand-in for Unity's standard-asset image effect helpers: the distortion is the shader's work,
// so this only blits through the material.
using UnityEngine;

public static class ImageEffects
{
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
		Graphics.Blit(source, destination, material);
	}
}
