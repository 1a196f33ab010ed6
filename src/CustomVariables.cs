/*
 * Pairs a name with a float value for values edited in the inspector.
 */
using System;

[Serializable]
public class CustomVariables
{
    public string name;
    public float value;
}
