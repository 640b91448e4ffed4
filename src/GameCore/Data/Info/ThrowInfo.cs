using GameCore.Data.MapObjects;

namespace GameCore.Data.Info
{
    public class ThrowInfo
    {
        public string prefab;
        public bool explosion;
        public GameInstance from;
        public GameInstance to;

        public override string ToString()
        {
            // The prefab name is quoted so that empty or spaced names stay visible in logs.
            return $"ThrowInfo - prefab: \"{prefab}\", explosion: {explosion}, from: {from}, to: {to}";
        }
    }
}
