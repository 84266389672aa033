using UnityEngine;

public class ByteArrayToSprite : MonoBehaviour
{
    /// <summary>
    /// Returns null and logs an error when the data is empty or cannot be decoded; otherwise the
    /// sprite's pivot is at its centre.
    /// </summary>
    public static Sprite ConvertToSprite(byte[] imageData)
    {
        // Check if the image data is null or empty
        if (imageData == null || imageData.Length == 0)
        {
            Debug.LogError("Image data is null or empty.");
            return null;
        }

        // Create a Texture2D from the byte array
        Texture2D texture = new Texture2D(2, 2); // Size doesn't matter as LoadImage will resize it
        bool isLoaded = texture.LoadImage(imageData);

        if (!isLoaded)
        {
            Debug.LogError("Failed to load image from byte array.");
            return null;
        }

        // Convert Texture2D to Sprite
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
