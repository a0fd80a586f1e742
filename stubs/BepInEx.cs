// Stand-in for BepInEx, the plug-in loader: the attribute and base class that a plug-in uses.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }
}
