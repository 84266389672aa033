using UnityEngine;
using UnityEngine.UI;

public static class RectTransformExtension
{
    // Returns scale factors from Canvas coordinates -> Camera (screen) pixels
    public static (float xScale, float yScale) GetCanvasToCameraRelation(this RectTransform rt)
    {
        // Camera pixel resolution (actual backing render target)
        float camPixW = Camera.main.pixelWidth;   // e.g., 1920
        float camPixH = Camera.main.pixelHeight;  // e.g., 1080

        // Find the CanvasScaler governing this RectTransform
        float refW, refH;

        Canvas canvas = rt.GetComponentInParent<Canvas>();
        CanvasScaler scaler = canvas == null ? null : canvas.GetComponent<CanvasScaler>();
        if (scaler == null)
        {
            // Fallback if no Canvas or no CanvasScaler found: canvas units are then screen pixels
            refW = Screen.width;
            refH = Screen.height;
        }
        else
        {
            refW = scaler.referenceResolution.x;
            refH = scaler.referenceResolution.y;
        }

        // Canvas -> Screen scale factor
        float xFactor = camPixW / refW;
        float yFactor = camPixH / refH;

        return (xFactor, yFactor);
    }

    public static float GetPixelWidth(this RectTransform rt)
    {
        var (xScale, yScale) = rt.GetCanvasToCameraRelation();
        // The larger axis factor is used, so a 1.8 by 2.0 mismatch scales the width by 2.0.
        return rt.rect.width * Mathf.Max(xScale, yScale);
    }

    public static float GetPixelHeight(this RectTransform rt)
    {
        var (xScale, yScale) = rt.GetCanvasToCameraRelation();
        return rt.rect.height * Mathf.Max(xScale, yScale);
    }

}
