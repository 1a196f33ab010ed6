/*
 * Attribute listing the ability types that a class or field requires, with static lookups that
 * collect the listed types through reflection, inherited attributes included. Class lookups are
 * cached per type in a static dictionary; field lookups are rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class RequiredAbilityAttribute : Attribute
{
    public readonly Type[] types;

    public RequiredAbilityAttribute(params Type[] types)
    {
        this.types = types;
    }

    static Dictionary<Type, List<Type>> requiredAbilitiesDictionary = new Dictionary<Type, List<Type>>();

    /// <summary>
    /// The cached list itself is returned, so a caller that changes it changes every later result
    /// for that type.
    /// </summary>
    public static List<Type> GetRequiredAbilities(Type abilityType) {
        if (requiredAbilitiesDictionary.ContainsKey(abilityType)) {
            return requiredAbilitiesDictionary[abilityType];
        }
        System.Collections.IEnumerable attributes = abilityType.GetCustomAttributes(typeof(RequiredAbilityAttribute), true);
        IEnumerable<RequiredAbilityAttribute> requires = attributes.Cast<RequiredAbilityAttribute>();
        List<Type> requiredAbilities = new List<Type>();
        foreach (RequiredAbilityAttribute ra in requires) {
            // Types from all found attributes are appended in order; duplicates are kept.
            requiredAbilities.AddRange(ra.types);
        }
        requiredAbilitiesDictionary.Add(abilityType, requiredAbilities);
        return requiredAbilities;
    }

    public static List<Type> GetRequiredAbilities(System.Reflection.FieldInfo field)
    {
        // Nothing is cached here, so each call repeats the reflection.
        System.Collections.IEnumerable attributes = field.GetCustomAttributes(typeof(RequiredAbilityAttribute), true);
        IEnumerable<RequiredAbilityAttribute> requires = attributes.Cast<RequiredAbilityAttribute>();
        List<Type> requiredAbilities = new List<Type>();
        foreach (RequiredAbilityAttribute ra in requires)
        {
            requiredAbilities.AddRange(ra.types);
        }
        return requiredAbilities;
    }
}
