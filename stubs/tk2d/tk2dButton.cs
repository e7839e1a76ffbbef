// Plain stand-in for the 2D Toolkit plug-in: a button; the game only finds it and moves or hides it.
public class tk2dButton : tk2dGuiElement
{
}
