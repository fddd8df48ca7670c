using UnityEngine;

/// <summary>
/// Screen capture helpers returning new Texture2D objects.
/// </summary>
public static class SC_ScreenAPI
{
    /// <summary>
    /// Capture a screenshot from the Unity scene
    /// </summary>
    /// <param name="limitSize">Limit the width or height (higher value) of the image in pixel (0 = original size)</param>
    /// <returns>Texture2D (Source image without GUI/UI elements, with default aspect ratio)</returns>
    public static Texture2D CaptureScreen(int limitSize = 0)
    {
        int width = Screen.width;
        int height = Screen.height;

        // ReadPixels reads the current render target; call it after rendering finishes, e.g. at
        // end of frame.
        Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
        result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        result.Apply();

        // 0 or less keeps full resolution.
        if(limitSize > 0)
            result = ScaleTexture(result, limitSize);

        return result;
    }

    /// <summary>
    /// Scale Texture2D to be smaller at desired size, keeping aspect ratio of the original.
    /// </summary>
    private static Texture2D ScaleTexture(Texture2D source, int limitSize)
    {
        int width = source.width;
        int height = source.height;

        bool doProcessing = false;

        if(limitSize > 0)
        {
            // Only downscales; an image already within limitSize is returned unchanged.
            if(width > limitSize || height > limitSize)
            {
                int tWidth = 0;
                int tHeight = 0;

                float aspectRatio = (width * 1.0f) / (height * 1.0f);
                if(aspectRatio == 1)
                {
                    tWidth = limitSize;
                    tHeight = limitSize;
                }
                else if(aspectRatio > 1)
                {
                    // Longer side becomes limitSize; 1920x1080 with 512 gives 512x288.
                    tWidth = limitSize;
                    tHeight = (int)(limitSize / aspectRatio);
                }
                else
                {
                    tWidth = (int)(limitSize * aspectRatio);
                    tHeight = limitSize;
                }

                width = tWidth;
                height = tHeight;

                // A very thin image can round its short side to 0; then the source is returned.
                if(width > 0 && height > 0)
                    doProcessing = true;
            }
        }

        if(doProcessing)
        {
            // Creates a new texture; the source it replaces is destroyed below.
            Texture2D result = new Texture2D(width, height, source.format, true);
            Color[] rpixels = result.GetPixels(0);
            float incX = (1.0f / width);
            float incY = (1.0f / height);
            for(int px = 0; px < rpixels.Length; px++)
                rpixels[px] = source.GetPixelBilinear(incX * ((float)px % width), incY * Mathf.Floor(px / width));
            result.SetPixels(rpixels, 0);
            result.Apply();
            Object.Destroy(source);

            return result;
        }
        else
            return source;
    }
}
