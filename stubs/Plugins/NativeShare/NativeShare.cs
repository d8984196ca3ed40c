// Stands in for the NativeShare plug-in (the Android share sheet): prints what would be shared and keeps it
// in NativeShare.Shared.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public static readonly List<Texture2D> Shared = new List<Texture2D>();

    public static void ShareImage(Texture2D texture)
    {
        Shared.Add(texture);
        Debug.Log("[NativeShare] Sharing image " + texture.width + "x" + texture.height);
    }
}
