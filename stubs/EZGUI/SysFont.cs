// Stand-in for the SysFont plug-in (system-font text drawn into a texture), written from the game's
// calls, not from the maker's source. Nothing is drawn: Update works out the text's pixel size from
// FontSize (a character is about 0.55 FontSize wide, a wide CJK one FontSize; a line is 1.2
// FontSize high; a multi-line text wraps at MaxWidthPixels, and Max sizes clip), and Texture is a
// blank Texture2D of the next power-of-two size.
using System;
using UnityEngine;

public class SysFont
{
    public enum Alignment { Left, Center, Right }
}

[Serializable]
public class SysFontTexture
{
    public string Text { get; set; }
    public string AppleFontName { get; set; }
    public string AndroidFontName { get; set; }
    public string FontName { get; set; }
    public int FontSize { get; set; } = 20;
    public bool IsBold { get; set; }
    public bool IsItalic { get; set; }
    public SysFont.Alignment Alignment { get; set; }
    public bool IsMultiLine { get; set; }
    public int MaxWidthPixels { get; set; }
    public int MaxHeightPixels { get; set; }

    public int WidthPixels { get; private set; }
    public int HeightPixels { get; private set; }
    public int TextWidthPixels { get; private set; }
    public int TextHeightPixels { get; private set; }

    [NonSerialized] Texture2D _texture;
    public Texture Texture { get { return _texture; } }

    public void Update()
    {
        float lineWidth = 0f, widest = 0f;
        int lines = 1;
        foreach (char c in Text ?? "")
        {
            if (c == '\n' && IsMultiLine) { widest = Mathf.Max(widest, lineWidth); lineWidth = 0f; ++lines; continue; }
            float w = FontSize * (c >= 0x2E80 ? 1f : 0.55f);
            if (IsMultiLine && MaxWidthPixels > 0 && lineWidth + w > MaxWidthPixels && lineWidth > 0f)
            {
                widest = Mathf.Max(widest, lineWidth);
                lineWidth = 0f;
                ++lines;
            }
            lineWidth += w;
        }
        widest = Mathf.Max(widest, lineWidth);
        TextWidthPixels = Clip(Mathf.CeilToInt(widest), MaxWidthPixels);
        TextHeightPixels = Clip(Mathf.CeilToInt(lines * FontSize * 1.2f), MaxHeightPixels);
        WidthPixels = PowerOfTwo(TextWidthPixels);
        HeightPixels = PowerOfTwo(TextHeightPixels);
        Destroy();
        _texture = new Texture2D(WidthPixels, HeightPixels);
    }

    static int PowerOfTwo(int size) { int p = 1; while (p < size) p <<= 1; return p; }
    static int Clip(int size, int max) { return max > 0 ? Mathf.Min(size, max) : size; }

    public void Destroy()
    {
        if (_texture) UnityEngine.Object.Destroy(_texture);
        _texture = null;
    }
}
