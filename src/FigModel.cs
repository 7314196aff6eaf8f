/// <summary>
/// A figure shape: Bits holds its cells row by row.
/// </summary>
public class FigModel {
    public int Width;
    public int Height;
    public bool[] Bits;
    public int Difficulty;

    public FigModel(int width, int height) {
        Width = width;
        Height = height;
        Bits = new bool[width * height];
    }

    /// <summary>
    /// A quarter turn clockwise: width and height swap, and cell (x, y) moves to (Height - 1 - y, x).
    /// </summary>
    public void Rotate() {
        bool[] bits = new bool[Bits.Length];
        for (int y = 0; y < Height; y++) {
            for (int x = 0; x < Width; x++) {
                bits[Height - 1 - y + x * Height] = Bits[x + y * Width];
            }
        }
        int width = Width;
        Width = Height;
        Height = width;
        Bits = bits;
    }
}
