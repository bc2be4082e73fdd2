[System.Serializable]
public class IntRange
{
    public int min;
    public int max;
}
