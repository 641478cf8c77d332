/*
 * Adds a FadeTo extension for tiles that steps the tile's Alpha toward a target on a looping timer
 * until it gets there.
 */
using TheDefender2.Tiles;

namespace TheDefender2
{
    public static class CommonTileFunctions
    {
        public static void FadeTo(this Tile tile, float fadeTo, float fadeSpeed)
        {
            Timer fadeTimer = new Timer(tile);
            fadeTimer.Loop = true;
            fadeTimer.Alarm += (sender) =>
            {
                tile.Alpha = HelpFunctions.PointVariableTowardsVariable(tile.Alpha, fadeTo, fadeSpeed);

                if (tile.Alpha == fadeTo)
                    sender.Stop();
            };

            // With Loop set and an alarm time of 1, the step repeats until the handler calls Stop
            // on its own timer.
            fadeTimer.Start(1);
        }
    }
}
