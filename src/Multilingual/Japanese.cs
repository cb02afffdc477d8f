namespace Multilingual
{
	/// <summary>
	/// The Japanese table desc.SetLanguage names. GlobalText.lang never asks for Japanese, so it holds
	/// no text; were it asked for, each desc property would keep its earlier value.
	/// </summary>
	internal static class Japanese
	{
	}
}
