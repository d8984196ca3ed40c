/*
 * Inspector attribute that stores a Type in scriptType for a property drawer to read.
 */
using System;
using UnityEngine;

public class ScriptSelectionAttribute : PropertyAttribute
{

    public Type scriptType;

    public ScriptSelectionAttribute(Type aType)
    {
        scriptType = aType;
    }

}
