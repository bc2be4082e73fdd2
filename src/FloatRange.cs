[System.Serializable]
public class FloatRange
{
    public float min;
    public float max;
}
