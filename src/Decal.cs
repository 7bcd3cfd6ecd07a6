/*
 * Data records for decals. A non-null Default marks a built-in decal; otherwise Path names a user
 * image file, and UsingCars lists car names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Decal
{
    public string           Prefab;
    public byte[]           Hash;
    public string           Path;
    public DefaultDecal     Default;
    public readonly List<string>  UsingCars = new List<string>();
}

[Serializable]
public class DefaultDecal
{
    public byte[]   Hash;
    public string   Name;
    public Sprite   Icon;
}
