/*
 * Resolves sprite names to Sprites and puts them on GameObjects. ChangeSprite reuses or adds a
 * SpriteRenderer and fills it through GetSprite. GetSprite tries the inspector sprite table
 * indexed in Awake, then the config auxGraphics mapping, then that path's file name, and finally
 * Resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class GameResourcesTextures : MonoBehaviour {

	[SerializeField] private Sprite[] sprites;
	private IDictionary<string,Sprite> namesToSprites = new Dictionary<string,Sprite>();

	public SpriteRenderer ChangeSprite(GameObject _game_object, string _name)
	{
		SpriteRenderer _sprite_renderer = _game_object.GetComponent<SpriteRenderer>();
		if(_sprite_renderer == null){
			_sprite_renderer = _game_object.AddComponent<SpriteRenderer>();
		}
		_sprite_renderer.sprite = GetSprite(_name);
		return _sprite_renderer;
	}

	/// <summary>
	/// Example: if auxGraphics maps "gate" to "Art/gate_big", the table is checked for "gate", then
	/// "Art/gate_big", then "gate_big", and last Resources.Load("Art/gate_big"). A name found in
	/// neither the table nor auxGraphics throws from GetSpriteAuxName.
	/// </summary>
	public Sprite GetSprite(string _name){
		string _spriteName = _name;
		string _rawName = string.Empty;
		if(!namesToSprites.ContainsKey(_spriteName)){
			 _spriteName = _rawName = GetSpriteAuxName(_spriteName);
		}
		if(!namesToSprites.ContainsKey(_spriteName)){
			_spriteName = Path.GetFileName(_spriteName);
		}
		if(namesToSprites.ContainsKey(_spriteName)){
			return namesToSprites[_spriteName];
		}
		// _rawName is empty only after a direct table hit, which has already returned, so this
		// always loads the auxGraphics path.
		var sprite = Resources.Load<Sprite>(_rawName);
		if(sprite == null){
			throw new Exception("cant find texture " + _name);
		}
		return sprite;
	}

	private string GetSpriteAuxName(string _name){
		if(!ConfigData.Instance.data.auxGraphics.ContainsKey(_name)){
			throw new Exception("cant find in auxGraphics: "+ _name);		
		}
		return ConfigData.Instance.data.auxGraphics[_name];
	}

	private void Awake() {
		foreach(var _sprite in this.sprites){
			// A duplicate name is logged and skipped; the first sprite of that name stays.
			if(namesToSprites.ContainsKey(_sprite.name)){
				Debug.LogError("Conflicting sprite names: " + _sprite.name);
				continue;
			}
			namesToSprites.Add(_sprite.name,_sprite);
		}
	}
}
