/*
 * Attribute that gives a class or field a display prefix, tooltip and image, with helpers that
 * build Unity GUIContent labels from it. Type lookups cache both the attribute and the built label
 * per type in static dictionaries. Field lookups read the attribute fresh on each call. When no
 * prefix text is set, the label text falls back to the type's name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class PrefixAttribute : PropertyAttribute
{
    public enum PrefixType
    {
        Show,
        Hide
    }

    /// <summary>
    /// Per-type caches. An entry whose stored value is null is dropped and rebuilt. Types without
    /// the attribute are not cached in prefixes, so each lookup for them uses reflection again.
    /// </summary>
    private static Dictionary<Type, PrefixAttribute> prefixes = new Dictionary<Type, PrefixAttribute>();
    private static Dictionary<Type, GUIContent> labels = new Dictionary<Type, GUIContent>();

    public PrefixType type;

    public readonly string tooltip;
    public readonly string prefix;
    public readonly bool generateImage = false;
    public readonly Texture image;

    public PrefixAttribute( string prefix = null, string tooltip = null, PrefixType type = PrefixType.Show )
    {
        this.type = type;
        this.prefix = prefix;
        this.tooltip = tooltip;
    }

    public static PrefixAttribute GetPrefix( Type type )
    {
        if( prefixes.ContainsKey( type ) )
        {
            if( prefixes[ type ] != null )
            {
                return prefixes[ type ];
            }
            else
            {
                prefixes.Remove( type );
            }
        }

        // inherit is false, so an attribute declared on a base class is not found for a derived
        // type.
        object[] attributes = type.GetCustomAttributes( typeof( PrefixAttribute ), false );

        if( attributes.Length > 0 )
        {
            prefixes.Add( type, attributes[ 0 ] as PrefixAttribute );

            return attributes[ 0 ] as PrefixAttribute;
        }

        return null;
    }
    
    public static PrefixAttribute GetPrefix(Type type, string fieldName)
    {
        // GetField finds public fields only. An unknown name leaves fieldInfo null.
        FieldInfo fieldInfo = type.GetField(fieldName);

        object[] attributes = fieldInfo.GetCustomAttributes(typeof(PrefixAttribute), false);

        if (attributes.Length > 0)
        {
            return attributes[0] as PrefixAttribute;
        }

        return null;
    }

    public static GUIContent GetLabel( Type type )
    {
        if( labels.ContainsKey( type ) )
        {
            if( labels[ type ] != null )
            {
                return labels[ type ];
            }
            else
            {
                labels.Remove( type );
            }
        }
        
        PrefixAttribute prefix = GetPrefix( type );
        GUIContent label = new GUIContent();

        // Prefix text takes the label, with the type name as tooltip, and an explicit tooltip then
        // overrides that. AgeAbility, for example, gets its first attribute argument as text and
        // Grow as tooltip.
        if( prefix != null && prefix.prefix != null && !prefix.prefix.Equals( string.Empty ) )
        {
            label.text = prefix.prefix;
            label.tooltip = type.Name;
        }
        else
        {
            label.text = type.Name;
        }

        if( prefix != null && prefix.tooltip != null && !prefix.tooltip.Equals( string.Empty ) )
        {
            label.tooltip = prefix.tooltip;
        }

        if( prefix != null && prefix.image != null )
        {
            label.image = prefix.image;
        }

        // The cached label is shared, so a caller that edits the returned GUIContent changes it
        // for every later GetLabel of this type.
        labels.Add( type, label );

        return label;
    }

    /// <summary>
    /// Not cached: builds a new GUIContent on every call.
    /// </summary>
    public static GUIContent GetLabel( Type type, string fieldName )
    {
        PrefixAttribute prefix = GetPrefix( type, fieldName );
        GUIContent label = new GUIContent();

        if( prefix != null && prefix.prefix != null && !prefix.prefix.Equals( string.Empty ) )
        {
            label.text = prefix.prefix;
            label.tooltip = fieldName;
        }
        else
        {
            // Without a field prefix, the text falls back to the type's name, not the field's
            // name.
            label.text = type.Name;
        }

        if( prefix != null && prefix.tooltip != null && !prefix.tooltip.Equals( string.Empty ) )
        {
            label.tooltip = prefix.tooltip;
        }

        if( prefix != null && prefix.image != null )
        {
            label.image = prefix.image;
        }

        return label;
    }
}
