// Stand-in for Photon PUN (client API): PUN's static helper class, with the one helper the game calls.
public static class Extensions
{
    public static bool Contains(this int[] target, int nr)
    {
        if (target == null) return false;
        for (int i = 0; i < target.Length; i++)
        {
            if (target[i] == nr) return true;
        }
        return false;
    }
}
