using System.Globalization;
using UnityEngine;

/// <summary>
/// Vector3 helpers that keep some components and replace the others. The letters name the
/// components that are kept: XZ() keeps x and z and zeroes y, XZ(y) keeps x and z and sets y.
/// </summary>
public static class VectorExtensions
{
    public static Vector3 XZ(this Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    public static Vector3 XZ(this Vector3 v, float y)
    {
        return new Vector3(v.x, y, v.z);
    }

    /// <summary>
    /// x and z of this vector with the height of another, e.g. a mark above an animal at the
    /// mark's own height.
    /// </summary>
    public static Vector3 XZ(this Vector3 v, Vector3 height)
    {
        return new Vector3(v.x, height.y, v.z);
    }

    public static Vector3 Y(this Vector3 v)
    {
        return new Vector3(0f, v.y, 0f);
    }

    public static Vector3 Y(this Vector3 v, float x, float z)
    {
        return new Vector3(x, v.y, z);
    }

    public static Vector3 YZ(this Vector3 v)
    {
        return new Vector3(0f, v.y, v.z);
    }

    public static Vector3 YZ(this Vector3 v, float x)
    {
        return new Vector3(x, v.y, v.z);
    }

    public static Vector3 XY(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    /// <summary>
    /// Moves the point by up to range on x and on z, each on its own, e.g. range 1 gives a point
    /// in the 2 by 2 square around it. y is kept.
    /// </summary>
    public static Vector3 RandomizeXZ(this Vector3 v, float range)
    {
        return new Vector3(v.x + Random.Range(-range, range), v.y, v.z + Random.Range(-range, range));
    }

    /// <summary>
    /// A point between min and max away from this one on the XZ plane, in a random direction. y is
    /// kept.
    /// </summary>
    public static Vector3 RandomizeXZ(this Vector3 v, float min, float max)
    {
        float angle = Random.Range(0f, 2f * Mathf.PI);
        float distance = Random.Range(min, max);
        return new Vector3(v.x + Mathf.Cos(angle) * distance, v.y, v.z + Mathf.Sin(angle) * distance);
    }

    /// <summary>
    /// Reads what Vector3.ToString writes, e.g. "(1.50, 0.00, -2.25)". Text that is not three
    /// numbers gives Vector3.zero.
    /// </summary>
    public static Vector3 Vector3FromString(this string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return Vector3.zero;
        }
        string[] parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');
        float x, y, z;
        if (parts.Length != 3
            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
        {
            return Vector3.zero;
        }
        return new Vector3(x, y, z);
    }
}
