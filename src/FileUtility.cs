using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Classe utilitaire pour modifier la source d'une image, à partir d'un chemin soit donné en paramètre (comme pour images stockées en local).
/// </summary>
public static class FileUtility
{

    /// <summary>
    /// Fonction générique
    /// </summary>
    /// <param name="picture">Une instance d'image, soit via un SpriteRenderer ou Image</param>
    /// <param name="filePath">Chemin de l'image</param>
    public static void setPictureFromFile<T>(object picture, string filePath) 
    {
        if (picture is Sprite)
        {
            Sprite sprite = (Sprite)picture;
            sprite = generateSprite(filePath);
        }
        else if (picture is SpriteRenderer)
        {
            SpriteRenderer spriteRenderer = (SpriteRenderer)picture;
            Sprite sprite = generateSprite(filePath);
            spriteRenderer.sprite = sprite;
        }
        else if (picture is Image)
        {
            Image img = (Image)picture;
            Sprite sprite = generateSprite(filePath);
            img.sprite = sprite;
        }
    }
    /// <summary>
    /// Non-generic overload. T is never used; the branch is chosen from the runtime type of
    /// picture. A type that matches no branch leaves everything unchanged.
    /// </summary>
    public static void setPictureFromFile(object picture, string filePath)
    {
        setPictureFromFile<object>(picture, filePath);
    }

    public static void setAudioSourceFromFile(AudioSource audioSource, string filePath)
    {
        // A missing file does not throw. The clip bundled under Resources at
        // "Error/notFoundedSound" is used instead.
        if (!System.IO.File.Exists(filePath))
        {   
            AudioClip sound = Resources.Load<AudioClip>("Error/notFoundedSound");
            audioSource.clip = sound;
            return;
        }
        audioSource.clip = WavUtility.ToAudioClip(filePath);
    }

    public static Texture2D getTexture(string filePath)
    {
        byte[] bytes = System.IO.File.ReadAllBytes(filePath);
        // The 2x2 size is only a starting value; LoadImage replaces both size and content with the
        // decoded image. A missing file throws here, because ReadAllBytes runs without an
        // existence check.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);

        return texture;
    }

    /// <summary>
    /// Générer une sprite à partir d'un chemin d'image
    /// </summary>
    /// <param name="filePath">Emplacement de l'image locale</param>
    /// <returns>Retourne un sprite</returns>
    private static Sprite generateSprite(string filePath)
    {
        // A missing file returns the shared placeholder sprite from Resources, not a new one.
        if (!System.IO.File.Exists(filePath))
        {
            Sprite sprite = Resources.Load<Sprite>("Error/notFoundedImage");
            return sprite;
        }

        byte[] bytes = System.IO.File.ReadAllBytes(filePath);

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);

        // The rect covers the whole texture, the pivot is centred, and there are 100 pixels per
        // unit, so a 200x100 image becomes a 2x1 unit sprite.
        Sprite actualSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);

        return actualSprite;

    }
}
