/*
 * Declares two serializable records. One maps an aircraft type string to an icon number; the other
 * maps it to a trace start color and end color.
 */
using System;
using UnityEngine;


public class AcTypeIcons : MonoBehaviour
{
    public AcTypeIcons()
    {
        
    }
    
    [Serializable]
    public class TypeIcons
    {
        public string acType;
        public int IconNumber;
    }

    [Serializable]
    public class TypeTraceColors
    {
        public string acType;
        public Color traceColorStart;
        public Color traceColorEnd;
    }
}
