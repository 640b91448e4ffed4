using GameCore.Common.Game;

namespace Game.Tests.Match
{
    /// <summary>
    /// A level of the server (its abilities decide), whose scheduler runs on the level's ticks
    /// before the instances update, as the server's GameCore runs it; the test moves the clock.
    /// </summary>
    class ServerLevel : Level
    {
        public ServerLevel()
        {
            timer.tickStream.Listen(delta => scheduler.Update(delta), Priority.Higher);
        }

        public override bool isServer
        {
            get { return true; }
        }

        public void Run(float seconds)
        {
            for (var ticks = (int) (seconds * 10 + 0.5f); ticks > 0; ticks--)
                timer.tickStream.Send(0.1f);
        }
    }
}
