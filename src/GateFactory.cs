/*
 * Builds gate GameObjects from GateData under a "Gates" container parented to the given transform.
 * It keeps them by name in allGates so ClearAll can destroy them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class GateFactory {

    private GameObject  gatesContainer;
    public Dictionary<string, Gate> allGates = new Dictionary<string, Gate>();

    public GateFactory( Transform parentObject ){        
        gatesContainer  = new GameObject("Gates");
        gatesContainer.transform.parent = parentObject;
	}

    public void ClearAll(){
        foreach (KeyValuePair<string,Gate> _entry in allGates){
            Gate _gate = _entry.Value;
            _gate.DestroyGameObject();
        }
        // Cleared after destroying, so later CreateGate calls start from an empty table.
        allGates.Clear();
    }

    /// <summary>
    /// A null graphic yields an empty GameObject. Position z is fixed at 1 and scale z at 1.
    /// </summary>
    public Gate CreateGate(string _name,GateData _data) {
        GameObject _gate_go;
        if (_data.graphic == null)
            _gate_go = new GameObject();
        else
            _gate_go = GameResources.Instance.InstantiateFromTexture(_data.graphic);
		Gate _gate_script = _gate_go.AddComponent<Gate>();

		_gate_go.transform.localScale = new Vector3(_data.scale,_data.scale,1);
        _gate_go.transform.position = new Vector3(_data.initPosition.x, _data.initPosition.y, 1);
		_gate_script.angle = _data.initAngle;
        _gate_go.transform.rotation = Quaternion.Euler(0, 0, _gate_script.angle);
        _gate_go.transform.parent = gatesContainer.transform;
        _gate_script.data = _data;
        _gate_go.name = "Gate " + _name;
		
		// Reusing a name replaces the entry; the earlier gate stays in the scene, and ClearAll no
		// longer destroys it.
		allGates[_name] = _gate_script;
		return _gate_script;
    }

    public void CreateAll(Dictionary<string,GateData> _all){
        foreach (KeyValuePair<string,GateData> _entry in _all){
            CreateGate(_entry.Key,_entry.Value);
        }
    }
}
