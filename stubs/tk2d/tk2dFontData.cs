// Plain stand-in for the 2D Toolkit plug-in: a font without glyphs, only something text meshes point at.
public class tk2dFontData
{
}
