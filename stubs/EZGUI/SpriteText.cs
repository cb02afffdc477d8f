// Stand-in for the UI toolkit's text classes (SpriteText, SpriteFont, FontStore), written from the
// game's calls, not from the maker's source. A text keeps its string, colour, font and hidden state
// and draws nothing. Its unclipped extents are worked out from the string: each line is
// characterSize high times lineSpacing, each character half a characterSize wide, from the text's
// position to the right and downwards.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public TextAsset font;
    public float characterSize = 24f;
    public float lineSpacing = 1.1f;

    bool _hidden;

    public virtual void Start() { }
    protected virtual void OnDisable() { }
    public virtual void OnDestroy() { }

    public string Text
    {
        get { return text; }
        set { text = value; UpdateMesh(); }
    }

    public void Hide(bool tf) { _hidden = tf; }
    public bool IsHidden() { return _hidden; }
    public void SetColor(Color c) { color = c; }

    /// <summary>Nothing is drawn, so there is no font to keep and no mesh to rebuild.</summary>
    public void SetFont(SpriteFont newFont, Material fontMaterial) { }
    public void UpdateMesh() { }

    public Vector3 UnclippedTopLeft { get { return transform.position; } }

    public Vector3 UnclippedBottomRight
    {
        get
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            return transform.position + new Vector3(longest * characterSize * 0.5f, -lines.Length * characterSize * lineSpacing, 0f);
        }
    }
}

/// <summary>A font made from a font definition asset (nothing is drawn, so it holds nothing).</summary>
public class SpriteFont { }

public static class FontStore
{
    static readonly Dictionary<TextAsset, SpriteFont> fonts = new Dictionary<TextAsset, SpriteFont>();

    /// <summary>One font per definition asset, made on first use; null for no asset.</summary>
    public static SpriteFont GetFont(TextAsset fontDef)
    {
        if (fontDef == null) return null;
        SpriteFont f;
        if (!fonts.TryGetValue(fontDef, out f)) fonts[fontDef] = f = new SpriteFont();
        return f;
    }
}
