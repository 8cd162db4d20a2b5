/*
 * Guards a group of values by storing a hash string from a caller-supplied generator and comparing
 * it with a fresh one on reads and writes. ModifyValue checks, applies the change, then re-stores
 * the hash; a mismatch sets a flag shared by every instance, blocks saving, shows a popup and
 * throws.
 */
using System;
using UnityEngine;
using DarkConfig;

public class DataAntiCheating
{
	/// <summary>
	/// Static, so once any instance detects tampering all instances refuse further modifications.
	/// </summary>
	static bool isCheating = false;
	string data = string.Empty;
	Func<string> hashGenerator;
	string systemNickname;
	bool computingHash = false;
	bool initialized = false;
	DateTime latestGetterTime = DateTime.MinValue;

	public DataAntiCheating(string systemNickname, Func<string> hashGenerator){
		this.systemNickname = systemNickname;
		this.hashGenerator = hashGenerator;
	}

	public void ModifyValue(string valueNickname, Action modifyValueCallback){
		if(isCheating) return;
		CheckCheating("set_"+valueNickname, false);
		if(!isCheating){
			modifyValueCallback();
			UpdateStoredHash();
		}
	}

	public void CheckCheating(string valueNickname, bool isGetter = true){
		// The generator may read guarded values that call back into this method; this stops that
		// recursion.
		if(computingHash) return;
		// Getter checks are throttled to one per 500 ms per instance; writes are always checked.
		if(isGetter && (DateTime.Now - latestGetterTime).TotalMilliseconds < 500) return; 
		if(isGetter) latestGetterTime = DateTime.Now;
		// The first check only records a baseline, so it cannot fail.
		if(!initialized){
			initialized = true;
			UpdateStoredHash();
		}
		if(data != ComputeHash()){
			isCheating = true;
			string msg = systemNickname + " tried to cheat: " + valueNickname;
			if(MetaGame.HasInstance) MetaGame.Instance.avoidSaving = true;
			if(SingletonBehaviour<UIManager>.HasInstance) SingletonBehaviour<UIManager>.Instance.ShowAntiCheatPopup(msg);
			throw new Exception(msg);
		}
	}

	/// <summary>
	/// Multiplicative 64-bit string hash; ulong arithmetic wraps on overflow, and the final cast to
	/// long can give a negative result.
	/// </summary>
	public long FastHash(string str){
		ulong hash = 3074457345618258791;
		int i;
		for(i=0; i<str.Length; i++)
		{
			hash += str[i];
			hash *= 3074457345618258799;
		}
		return (long)hash;
	}

	public void UpdateStoredHash(){
		data = ComputeHash();
	}

	string ComputeHash(){
		computingHash = true;
		var hashedStr = hashGenerator();
		computingHash = false;
		return hashedStr;
	}
}
