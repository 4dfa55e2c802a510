// Stand-in for Unity's standard-asset image effect base: a material made from the effect's shader.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;

	private Material m_Material;

	protected Material material
	{
		get
		{
			if(m_Material == null)
				m_Material = new Material(shader);
			return m_Material;
		}
	}
}
