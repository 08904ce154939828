public static class NGUIExtensions
{
    public static void ResizeToSpriteSize(this UISprite s)
    {
        ResizeToSpriteSize(s, 1.0f);
    }

    /// <summary>
    /// Sets the widget size to the atlas sprite's pixel size times scale, truncated. An unknown
    /// sprite leaves the size unchanged.
    /// </summary>
    public static void ResizeToSpriteSize(this UISprite s, float scale)
    {
        UISpriteData sprite = s.GetAtlasSprite();
        if (sprite != null)
        {
            s.width = (int)(sprite.width * scale);
            s.height = (int)(sprite.height * scale);
        }
    }

    public static void SetSpriteAndResize(this UISprite s, string spriteName)
    {
        SetSpriteAndResize(s, spriteName, 1.0f);
    }

    public static void SetSpriteAndResize(this UISprite s, string spriteName, float scale)
    {
        s.spriteName = spriteName;
        s.ResizeToSpriteSize(scale);
    }
    
    public static void SetEnabled(this UIButton b, bool enabled)
    {
        b.isEnabled = enabled;

        // HACK: Because of a bug in NGUI where UIButton.isEnabled isn't properly applied on start,
        // we disable and enable the game object if it is active so OnEnable gets called on the UIButton
        // (but only if it's active / already enabled)
        if (b.gameObject.activeSelf)
        {
            b.gameObject.SetActive(false);
            b.gameObject.SetActive(true);
        }
    }

    public static void SetEnabledImplicit(this UIButton b, bool enabled)
    {
        // HACK: See method above
        // only applies the change if the isEnabled flag changes
        if (b.isEnabled ^ enabled)
        {
            b.isEnabled = enabled;
            if (b.gameObject.activeSelf)
            {
                b.gameObject.SetActive(false);
                b.gameObject.SetActive(true);
            }
        }
    }
}
