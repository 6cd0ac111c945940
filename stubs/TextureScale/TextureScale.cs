// TextureScale stand-in (working replacement): resizes a texture's pixels with bilinear filtering.

using System;
using UnityEngine;

public static class TextureScale {
    /// <summary>Each new pixel's centre is mapped onto the old pixels and mixed from the four around it.</summary>
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight) {
        Color[] source = tex.GetPixels();
        int width = tex.width;
        int height = tex.height;
        Color[] result = new Color[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++) {
            float sy = Math.Clamp((y + 0.5f) * height / newHeight - 0.5f, 0f, height - 1f);
            int y0 = (int)sy;
            int y1 = Math.Min(y0 + 1, height - 1);
            for (int x = 0; x < newWidth; x++) {
                float sx = Math.Clamp((x + 0.5f) * width / newWidth - 0.5f, 0f, width - 1f);
                int x0 = (int)sx;
                int x1 = Math.Min(x0 + 1, width - 1);
                Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], sx - x0);
                Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], sx - x0);
                result[y * newWidth + x] = Color.Lerp(bottom, top, sy - y0);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(result);
        tex.Apply();
    }
}
