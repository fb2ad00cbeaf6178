using Qualetro;

/// <summary>
/// One block of the board, placed by its top-left cell. A value: moving a block makes a new one,
/// so a block kept for undo never changes, and two blocks are equal when shape, type and cell are.
/// </summary>
public struct Block : System.IEquatable<Block> {
    private readonly BlockOrientation.Orientation orientation;
    private readonly BlockType blockType;
    private readonly int row;
    public readonly int col;
    private readonly int length;

    public Block(BlockOrientation.Orientation _orientation, BlockType _blockType, int _row, int _col, int _length) {
        orientation = _orientation;
        blockType = _blockType;
        row = _row;
        col = _col;
        length = _length;
    }

    public BlockOrientation.Orientation Orientation { get { return orientation; } }
    public BlockType BlockType { get { return blockType; } }
    public int Row { get { return row; } }
    public int Column { get { return col; } }
    public int Length { get { return length; } }

    public bool Equals(Block _other) {
        return orientation == _other.orientation && blockType == _other.blockType && row == _other.row && col == _other.col && length == _other.length;
    }

    public override bool Equals(object _other) {
        return _other is Block && Equals((Block)_other);
    }

    public override int GetHashCode() {
        return ((((int)orientation * 3 + (int)blockType) * 8 + row) * 8 + col) * 8 + length;
    }
}
