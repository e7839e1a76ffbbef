// Plain stand-in for the 2D Toolkit plug-in: the plain sprite.
public class tk2dSprite : tk2dBaseSprite
{
}
