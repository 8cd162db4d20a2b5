/*
 * Config for a horde type: its named gates and its sets. ValidateConfigData checks every
 * configured horde type. It logs each type's error instead of throwing, so one bad type does not
 * stop the checks on the others. ValidateTypeData rethrows inner errors with the gate name or set
 * index prefixed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HordeType {

    public Dictionary<string, HordeGate> gates;
    public HordeSet[] sets;

    internal static void ValidateConfigData(){
        Debug.Log("---------- Validating all horde types data");
        Dictionary<string, HordeType> _horde_types = ConfigData.Instance.data.hordeTypes;
        foreach( var pair in _horde_types ){
            string _type = pair.Key;
            try {
                HordeType.ValidateTypeData(pair.Value);    
            } catch( Exception e ) {
                Debug.LogError("horde type '"+_type+"' :" + e.Message );
            }
        }
    }

    private static void ValidateTypeData(HordeType hordeType) {
        // Both null is rejected. An empty gates dictionary passes, but an empty sets array is
        // rejected below.
        if (hordeType.gates == null && hordeType.sets == null) {
            throw new Exception("it has to have eiter gets, sets or both");
        }
        if (hordeType.gates != null) {
            foreach (KeyValuePair<string, HordeGate> _entry in hordeType.gates) {
                string _gate_name = _entry.Key;
                // A gate key must also be defined in the config gates table.
                if (!ConfigData.Instance.data.gates.ContainsKey(_gate_name)) {
                    throw new Exception("unkown gate namee '" + _gate_name + "'");
                }
                try {
                    HordeGate.ValidateData(_entry.Value);
                } catch (Exception e) {
                    throw new Exception("gate '" + _gate_name + " :" + e.Message);
                }
            }
        }
        if (hordeType.sets != null) {
            if (hordeType.sets.Length == 0) {
                throw new Exception("sets length is 0");
            }
            for( int i = 0 ; i < hordeType.sets.Length ; i++ ){
                try {
                    HordeSet.ValidateData(hordeType.sets[i]);
                } catch( Exception e ) {
                    throw new Exception("set " + i + " :"+e.Message);
                }
            }
        }
    }
}
