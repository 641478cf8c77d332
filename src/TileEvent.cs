using TheDefender2.Tiles;

namespace TheDefender2
{
    /// <summary>
    /// Wird für Events verwendet, die vom 'sender'-Tile ausgelöst werden
    /// </summary>
    /// <param name="sender">Das Tile, das das Event ausgelöst hat</param>
    public delegate void TileEventHandler ( Tile sender );
}
