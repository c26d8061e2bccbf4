/*
 * Walks every renderer under the object, including inactive ones, and gives each material whose
 * shader is named Custom/Creature the shader that Shader.Find returns for that name.
 */
using UnityEngine;

namespace FeatherCollector.Functions;

public static class SwapShader
{
	public static void Init(GameObject gameObject)
	{
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
		{
			if (renderer == null)
			{
				continue;
			}
			// These are shared materials, so the change applies to every object that uses them.
			foreach (Material material in renderer.sharedMaterials)
			{
				if (material == null)
				{
					continue;
				}
				if (material.shader.name == "Custom/Creature")
				{
					material.shader = Shader.Find("Custom/Creature");
				}
			}
		}
	}
}
