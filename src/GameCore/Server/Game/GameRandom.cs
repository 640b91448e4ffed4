using UnityEngine;


namespace GameCore.Server.Game
{
    public class GameRandom
    {
        private System.Random random = new System.Random();

        public bool RollFiftyFifty()
        {
            return this.RollWithChance(0.5);
        }

        public bool RollWithChance(double chance)
        {
            return this.random.NextDouble() <= chance;
        }

        public int GetRandom(int baseValue, int dispersion)
        {
            // Next excludes its bound, so results run from base-dispersion to base+dispersion-1:
            // base 10, dispersion 3 gives 7..12.
            return baseValue - dispersion + this.random.Next(dispersion * 2);
        }

        public float GetRandom(float baseValue, float dispersion, float scale)
        {
            // Dispersion 1 and scale 0.5 give 4 steps, from base-1 to base+0.5.
            int step = Mathf.RoundToInt(dispersion * 2.0f / scale);
            return baseValue - dispersion + this.random.Next(step) * scale;
        }

        public float GetRandomFromRange(float min, float max)
        {
            return min + (max - min) * (float)this.random.NextDouble();
        }

        public int GetRandomFromRange(int min, int max)
        {
            // Adding 1 makes max inclusive, unlike Next.
            return this.random.Next(min, max + 1);
        }

        public int GetRandomFromRange(int max)
        {
            return this.random.Next(0, max);
        }
    }
}
