/*
 * Attribute placed at most once per field that records one Type, which Unity property drawers can
 * read.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class AssetReferenceTypeAttribute : PropertyAttribute
{
    public Type type;

    public AssetReferenceTypeAttribute(Type _type)
    {
        this.type = _type;
    }
}
