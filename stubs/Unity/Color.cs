// Stand-in for UnityEngine (Unity engine): Color / Color32 with Unity's values, HSV maths and ToString format.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        // Unity's exact text form; trace colours are saved as this string and parsed back.
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            var c = white;
            if (S == 0f)
            {
                c.r = c.g = c.b = V;
                return c;
            }
            if (V == 0f)
            {
                c.r = c.g = c.b = 0f;
                return c;
            }
            c.r = c.g = c.b = 0f;
            float h = H * 6f;
            int sector = (int)Math.Floor(h);
            float t = h - sector;
            float p = V * (1f - S);
            float q = V * (1f - S * t);
            float u = V * (1f - S * (1f - t));
            switch (sector)
            {
                case 0: c.r = V; c.g = u; c.b = p; break;
                case 1: c.r = q; c.g = V; c.b = p; break;
                case 2: c.r = p; c.g = V; c.b = u; break;
                case 3: c.r = p; c.g = q; c.b = V; break;
                case 4: c.r = u; c.g = p; c.b = V; break;
                case 5: c.r = V; c.g = p; c.b = q; break;
                case 6: c.r = V; c.g = u; c.b = p; break;
                case -1: c.r = V; c.g = p; c.b = q; break;
            }
            return c;
        }

        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r) ToHSV(4f, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
            else if (rgbColor.g > rgbColor.r) ToHSV(2f, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
            else ToHSV(0f, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
        }

        static void ToHSV(float offset, float dominant, float one, float two, out float H, out float S, out float V)
        {
            V = dominant;
            if (V != 0f)
            {
                float small = one > two ? two : one;
                float diff = V - small;
                if (diff != 0f)
                {
                    S = diff / V;
                    H = offset + (one - two) / diff;
                }
                else
                {
                    S = 0f;
                    H = offset + (one - two);
                }
                H /= 6f;
                if (H < 0f) H += 1f;
            }
            else
            {
                S = 0f;
                H = 0f;
            }
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }
}
