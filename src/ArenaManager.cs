/*
 * Describes an arena's background layers and spawn limits as plain data, and builds an Arena
 * GameObject whose children are decoration sprites generated from that data. GenerateDecorations
 * clears old children, then for each layer places up to count sprites spaced evenly between the
 * layer's min and max position with a random offset, avoiding textures already taken by earlier
 * non-reusable picks.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class BackgroundLayer
{
	public List<string> textures;
	public float depth;
	public int count = 1;
	public Vector2 scale;
	public PositionMinMax position;
	public PositionMinMax randomOffset;
	public bool flipHorizontal;
	public bool reuseTexture;
}

public class ArenaData
{
	public Vector2 playerInitPos;
	public List<BackgroundLayer> layers;
	public PositionMinMax defaultArenaLimits;
	
	public PositionMinMax defaultRandomLootLimits;
	public PositionMinMax defaultStructuredLootLimits;
	public PositionMinMax defaultStructuredEnemiesLimits;
	public PositionMinMax defaultRandomPowerUpLimits;
	public PositionMinMax pathBrushLimits;
	public float minDistanceToPowerUp;
	public string forceSpecialStageName;
	public int debugHorde;
}

public class Arena : MonoBehaviour 
{
	public ArenaData data;
	
	/// <summary>
	/// Decorations are generated immediately, so data must have its layers filled before the call.
	/// </summary>
	public static Arena Create(ArenaData _data)
	{
		GameObject newArenaObject = new GameObject();
		Arena arena = newArenaObject.AddComponent<Arena>();
		arena.data = _data;
		newArenaObject.name = "Arena";
		arena.GenerateDecorations();
		return arena;
	}
	
	public void ClearDecorations()
	{
		foreach(Transform child in transform)
		{
			Destroy(child.gameObject);
		}
	}
	
	public void GenerateDecorations()
	{
		ClearDecorations();
		// Shared across all layers, so a texture taken by one layer is skipped by later layers
		// too.
		List<string> choosenTextures = new List<string>();
		foreach(BackgroundLayer layer in data.layers)
		{
			List<string> texturesPool = new List<string>(layer.textures);
			if (layer.randomOffset == null)
			{
				layer.randomOffset = new PositionMinMax(); 
			}
			
			for(int a = 0; a < layer.count; a++)
			{
				while (texturesPool.Count > 0)
				{
					string texture = texturesPool[UnityEngine.Random.Range(0, texturesPool.Count)];
					
					// A "null" entry drawn at random leaves this slot empty.
					if (texture == "null")
					{
						break;
					}
										
					// Used textures are removed from the pool and another is drawn; an exhausted
					// pool also leaves the slot empty.
					if (choosenTextures.Contains(texture))
					{
						texturesPool.Remove(texture);
						continue;
					}
										
					// With reuseTexture set, the texture isn't recorded, so the layer can place it
					// again.
					if (!layer.reuseTexture && !choosenTextures.Contains(texture))
					{
						choosenTextures.Add(texture);
					}
					
					GameObject layerObject = GameResources.Instance.InstantiateFromTexture(texture);
					layerObject.transform.localScale = new Vector3(layer.scale.x * (layer.flipHorizontal ? -1 : 1), layer.scale.y, 1);
					// Linear spacing: with count 3, min.x 0 and max.x 10, a = 0, 1, 2 gives x = 0,
					// 5, 10; count 1 divides by 1 and stays at min.
					Vector3 placement = new Vector3( 
						layer.position.min.x + (layer.position.max.x - layer.position.min.x) / Mathf.Max((layer.count -1),1) * a, 
						layer.position.min.y + (layer.position.max.y - layer.position.min.y) / Mathf.Max((layer.count -1),1) * a, 
						layer.depth);
					Vector3 randomayAdd = new Vector3(UnityEngine.Random.Range(layer.randomOffset.min.x, layer.randomOffset.max.x), UnityEngine.Random.Range(layer.randomOffset.min.y, layer.randomOffset.max.y),0);
					layerObject.transform.position = placement + randomayAdd;
					layerObject.transform.SetParent(transform);
					layerObject.name = texture;
					break;
				}					
			}					
		}		
	}
}
