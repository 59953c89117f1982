// Stands in for Unity's UI components (UnityEngine.UI): they keep what scripts set; nothing is drawn.

namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text;
    public Color color = Color.white;
    public int fontSize;
}

public class Image : Behaviour
{
    public Color color = Color.white;
}

public class Slider : Behaviour
{
    public float value, maxValue;
}

public class Shadow : Behaviour
{
    public Color effectColor;
}

public class Button : Behaviour
{
    public Action onClick;
}
