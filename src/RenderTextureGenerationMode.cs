/// <summary>
/// Where a mask's render texture size comes from: the renderer's bounds, a texture set up in the
/// inspector, or a fixed size.
/// </summary>
public enum RenderTextureGenerationMode
{
	FROM_RENDERER = 0,
	PRECONFIGURED = 1,
	FIXED_SIZE = 2
}
