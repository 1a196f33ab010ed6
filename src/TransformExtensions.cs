/*
 * Transform and component helpers: damped following of another Transform, snapping onto it
 * (optionally through an offset child), copying a component by reflection, and reshaping a Rect.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class TransformExtensions
{
    public static void Lerp(this Transform transform, Transform target, float damping)
    {
        // damping is the Lerp fraction, clamped to 0..1. A value of 0.1 covers a tenth of the
        // remaining gap, so calling this every frame eases in.
        transform.position = Vector3.Lerp(transform.position, target.position, damping);
        transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, damping);
    }

    public static void Lerp(this Transform transform, Transform target, float positionDamping, float rotationDamping)
    {
        transform.position = Vector3.Lerp(transform.position, target.position, positionDamping);
        transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, rotationDamping);
    }

    public static void Set(this Transform transform, Transform target, bool setScale = false, bool setParent = false)
    {
        transform.position = target.position;
        transform.rotation = target.rotation;
        if (setScale)
        {
            transform.localScale = target.localScale;
        }
        if (setParent)
        {
            transform.SetParent(target);
        }
    }

    public static void Set(this Transform transform, Transform target, Transform offset, bool setScale = false, bool setParent = false)
    {
        // The offset's local rotation is taken away from the target's rotation, so that after
        // placement the offset child lines up with the target.
        transform.rotation = target.rotation * Quaternion.Inverse(offset.localRotation);
        // This runs after the rotation, so offset.position already reflects it. Shifting by target
        // minus offset puts the offset point exactly on the target; for example, an offset 1 above
        // the root puts the root 1 below the target.
        transform.position = target.position + (transform.position - offset.position);

        if (setScale)
        {
            transform.localScale = target.localScale;
        }
        if (setParent)
        {
            transform.SetParent(target);
        }
    }

    public static T CopyComponent<T>(this GameObject go, T original, GameObject destination) where T : Component
    {
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // GetFields returns public fields only, so private serialized fields and properties keep
        // the new component's defaults.
        FieldInfo[] fields = type.GetFields();
        foreach (FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }

    public static Vector3 ToVector3(Transform transform)
    {
        return transform.position;
    }

    public static Rect LinedRect(this Rect rect, float xMin, float xMax)
    {
        // Rect is a struct, so the edited copy is returned and the caller's rect stays unchanged.
        rect.xMin = xMin;
        rect.xMax = xMax;
        return rect;
    }
}
