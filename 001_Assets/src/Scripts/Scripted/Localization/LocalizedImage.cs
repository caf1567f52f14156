/*
 * Swaps in a sprite for the current language: the base name gets a suffix picked from the
 * dictionary's language, and the resulting Resources sprite is put on this object's renderer.
 */
using UnityEngine;

public class LocalizedImage : MonoBehaviour
{
    public string spriteName;

    // Use this for initialization
    void Start()
    {
        // Load needs the renderer cached first, or it would skip the assignment.
        spriteRenderer = GetComponent< SpriteRenderer >();
        Load();
    }
    
    public void Load()
    {
        Sprite sprite = (Sprite)Resources.Load( GetImagePath( spriteName ), typeof( Sprite ) );
        
        // If no sprite exists at that path, the renderer keeps whatever sprite it already had.
        if( sprite != null && spriteRenderer != null )
        {
            spriteRenderer.sprite = sprite;
        }
    }
    
    public static string GetImagePath( string imageName )
    {
        string spritePath = "Sprites/" + imageName;

        // "Title" in Japanese becomes "Sprites/Title_JA". Other languages get no suffix, giving
        // "Sprites/Title".
        switch( LocalizationDictionary.language )
        {
            case Language.French:
                spritePath += "_FR";
                break;
            case Language.Italian:
                spritePath += "_IT";
                break;
            case Language.German:
                spritePath += "_DE";
                break;
            case Language.Spanish:
                spritePath += "_ES";
                break;
            case Language.Japanese:
                spritePath += "_JA";
                break;
        }
        
        return spritePath;
    }
    
    private SpriteRenderer  spriteRenderer;
}
