/*
 * Shows one interface layout out of several. The chosen InterfaceTypes value turns on the start
 * objects of the matching InterfaceElements entries and turns off those of all other entries, and
 * matching entries wire their stat bars into abilities. The first instance is kept as Instance,
 * and later copies destroy their game object. In the editor, a change to a concrete type applies
 * at once through OnValidate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InterfaceChanger : MonoBehaviour {
    public static InterfaceChanger Instance { get; private set; }

    public InterfaceTypes interfaceType;
    public InterfaceElements[] interfaces;

    void OnValidate() {
        foreach (var i in interfaces) {
            i.name = i.interfaceName.ToString();
        }

        if (interfaceType != InterfaceTypes.Any) {
            Init();
        }
    }

    void Awake() {
        if (Instance == null) {
            Instance = this;
            // Any is not a layout of its own, so at runtime it falls back to Classic before
            // entries are matched.
            if (interfaceType == InterfaceTypes.Any) {
                interfaceType = InterfaceTypes.Classic;
            }

            Init();
        }
        else {
            Destroy(gameObject);
        }
    }

    void Init() {
        for (var i = 0; i < interfaces.Length; i++) {
            if (interfaces[i].interfaceName == interfaceType) {
                interfaces[i].SetElementsActive(true);
            }
            else {
                interfaces[i].SetElementsActive(false);
            }
        }
    }
}

[Serializable]
public class InterfaceElements {
    /// <summary>
    /// Filled from the enum in OnValidate so the inspector list labels each entry by its interface
    /// type.
    /// </summary>
    [HideInInspector]
    public string name;
    public InterfaceTypes interfaceName;
    [Header("Game objects:")]
    public List<GameObject> GameElements;
    public List<GameObject> StartGameObjects;
    public List<BarAbility> abilities;

    public void SetElementsActive(bool isActive) {
        foreach (var element in StartGameObjects) {
            if (element) {
                element.SetActive(isActive);
            }
        }

        if (isActive && abilities.Count > 0) {
            foreach (var barAbility in abilities) {
                if (barAbility.bar != null && barAbility.ability != null) {
                    barAbility.ability.statBar = barAbility.bar;
                }
            }
        }
        
    }
}
