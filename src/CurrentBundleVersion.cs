/*
 * Holds the bundle version string that DataLoader attaches to exception logs.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class CurrentBundleVersion
{
    public static readonly string Version = "1.0.6";
}
