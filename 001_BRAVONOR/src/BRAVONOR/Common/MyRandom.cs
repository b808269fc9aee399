using System;
using System.Text;

/// <summary>
/// Random digits for file names.
/// </summary>
public static class MyRandom
{
    private static readonly Random random = new Random();

    /// <summary>count random digits, each from min to max.</summary>
    public static string GetRandom4(int min, int max, int count)
    {
        StringBuilder sb = new StringBuilder(count);
        lock (random)
        {
            for (int i = 0; i < count; i++)
                sb.Append(random.Next(min, max + 1));
        }
        return sb.ToString();
    }
}
