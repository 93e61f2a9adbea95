// Stand-in for the ST_PuzzleDisplay plugin script: a sliding tile puzzle cut from PuzzleImage.
using System.Text;
using UnityEngine;

public class ST_PuzzleDisplay : MonoBehaviour {

    public Texture2D PuzzleImage;
    public int Width = 3;
    public int Height = 3;
    public bool Complete = false;
    private int shuffleMoves = 30;

    // tiles[y * Width + x] holds the index of the image piece shown there; the last piece is the gap.
    private int[] tiles;
    private Texture2D[] pieces;

    void Start() {
        cutImage();
        tiles = new int[Width * Height];
        for (int i = 0; i < tiles.Length; i++) {
            tiles[i] = i;
        }
        // Random legal slides from the solved board keep the puzzle solvable.
        while (isSolved()) {
            for (int i = 0; i < shuffleMoves; i++) {
                int gap = gapIndex();
                int[] neighbours = { gap - Width, gap + Width, gap % Width > 0 ? gap - 1 : -1, gap % Width < Width - 1 ? gap + 1 : -1 };
                int next = neighbours[Random.Range(0, 4)];
                if (next >= 0 && next < tiles.Length) {
                    swap(gap, next);
                }
            }
        }
        print(board());
    }

    private void cutImage() {
        pieces = new Texture2D[Width * Height];
        if (PuzzleImage == null) {
            return;
        }
        int pieceWidth = Mathf.Max(1, PuzzleImage.width / Width), pieceHeight = Mathf.Max(1, PuzzleImage.height / Height);
        for (int i = 0; i < pieces.Length; i++) {
            pieces[i] = new Texture2D(pieceWidth, pieceHeight);
            for (int x = 0; x < pieceWidth; x++) {
                for (int y = 0; y < pieceHeight; y++) {
                    pieces[i].SetPixel(x, y, PuzzleImage.GetPixel((i % Width) * pieceWidth + x, (Height - 1 - i / Width) * pieceHeight + y));
                }
            }
        }
    }

    /// <summary>
    /// What a tap on the tile in column x, row y (0,0 top left) does: it slides into the gap when
    /// it is next to it.
    /// </summary>
    public void tapTile(int x, int y) {
        if (Complete || x < 0 || y < 0 || x >= Width || y >= Height) {
            return;
        }
        int index = y * Width + x, gap = gapIndex();
        bool nextToGap = (index / Width == gap / Width && Mathf.Abs(index - gap) == 1) || Mathf.Abs(index - gap) == Width;
        if (nextToGap) {
            swap(index, gap);
            Complete = isSolved();
        }
        print(board());
    }

    private int gapIndex() {
        return System.Array.IndexOf(tiles, tiles.Length - 1);
    }

    private void swap(int a, int b) {
        int tile = tiles[a];
        tiles[a] = tiles[b];
        tiles[b] = tile;
    }

    private bool isSolved() {
        for (int i = 0; i < tiles.Length; i++) {
            if (tiles[i] != i) {
                return false;
            }
        }
        return true;
    }

    private string board() {
        StringBuilder builder = new StringBuilder("puzzle");
        for (int i = 0; i < tiles.Length; i++) {
            builder.Append(i % Width == 0 ? "\n" : " ").Append(tiles[i] == tiles.Length - 1 ? "." : (tiles[i] + 1).ToString());
        }
        return builder.ToString();
    }
}
