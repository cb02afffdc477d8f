/*
 * Draws text through a SysFontTexture onto a SimpleSprite quad. Start and every changed Text value
 * call UpdateContent. UpdateContent creates a material on first use, then rebuilds the texture,
 * UVs and size. The other font properties only forward to the texture and show at the next
 * UpdateContent. OnDestroy releases the font texture after the base cleanup.
 */
using UnityEngine;

public class DynamicText : SimpleSprite
{
    public SpriteText _spriteText;

    [SerializeField]
    protected SysFontTexture _fontTexture = new SysFontTexture();

    public override void Start()
    {
        base.Start();
        UpdateContent();
    }

    public void UpdateContent()
    {
        // A shared material is created only when the renderer has none; later calls reuse it and
        // only refresh its color.
        if (!renderer.sharedMaterial) {
            AllocateMaterial();
        }

        RefreshTexture();
    }

    void AllocateMaterial()
    {
        Shader shader = Shader.Find("SysFont/Unlit Transparent");
        Material material = new Material(shader);
        material.color = color;
        renderer.sharedMaterial = material;
    }

    void RefreshTexture()
    {
        _fontTexture.Update();
        renderer.sharedMaterial.color = color;

        Texture texture = _fontTexture.Texture;
        int heightPx = _fontTexture.TextHeightPixels;
        int widthPx = _fontTexture.TextWidthPixels;
        // The texture can be larger than the text, so the UVs cover only the text's share. For
        // example, 100x20 text in a 128x32 texture gives a rect of 0.78 by 0.625 from the origin.
        Rect uvs = new Rect(0, 0, (float) widthPx / _fontTexture.WidthPixels, (float) heightPx / _fontTexture.HeightPixels);

        SetUVs(uvs);
        // The sprite is sized in pixels to the text, not to the whole texture.
        SetSize(widthPx, heightPx);
        renderer.sharedMaterial.mainTexture = texture;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _fontTexture.Destroy();
    }

    #region properties
    public string Text {
        get { return _fontTexture.Text; }

        set {
            // Assigning the same text returns early and skips a texture rebuild.
            if (_fontTexture.Text == value) {
                return;
            }

            _fontTexture.Text = value;
            UpdateContent();
        }
    }

    /// <summary>
    /// These setters only change the font texture's settings and do not redraw; call UpdateContent
    /// afterwards for the change to show.
    /// </summary>
    public string AppleFontName {
        get { return _fontTexture.AppleFontName; }
        set { _fontTexture.AppleFontName = value; }
    }

    public string AndroidFontName {
        get { return _fontTexture.AndroidFontName; }
        set { _fontTexture.AndroidFontName = value; }
    }

    public string FontName {
        get { return _fontTexture.FontName; }
        set { _fontTexture.FontName = value; }
    }

    public int FontSize {
        get { return _fontTexture.FontSize; }
        set { _fontTexture.FontSize = value; }
    }

    public bool IsBold {
        get { return _fontTexture.IsBold; }
        set { _fontTexture.IsBold = value; }
    }

    public bool IsItalic {
        get { return _fontTexture.IsItalic; }
        set { _fontTexture.IsItalic = value; }
    }

    public SysFont.Alignment Alignment {
        get { return _fontTexture.Alignment; }
        set { _fontTexture.Alignment = value; }
    }

    public bool IsMultiLine {
        get { return _fontTexture.IsMultiLine; }
        set { _fontTexture.IsMultiLine = value; }
    }

    public int MaxWidthPixels {
        get { return _fontTexture.MaxWidthPixels; }
        set { _fontTexture.MaxWidthPixels = value; }
    }

    public int MaxHeightPixels {
        get { return _fontTexture.MaxHeightPixels; }
        set { _fontTexture.MaxHeightPixels = value; }
    }

    public int WidthPixels {
        get { return _fontTexture.WidthPixels; }
    }

    public int HeightPixels {
        get { return _fontTexture.HeightPixels; }
    }

    public int TextWidthPixels {
        get { return _fontTexture.TextWidthPixels; }
    }

    public int TextHeightPixels {
        get { return _fontTexture.TextHeightPixels; }
    }

    public Texture Texture {
        get { return _fontTexture.Texture; }
    }
    #endregion
}
