/*
 * Serializable team entry of a Results row; rows display its name.
 */
using System;

[Serializable]
public class Teams
{
    public string name;

    public string flagName;

    public string logoImage;
}
