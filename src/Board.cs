using System.Collections.Generic;
using System.Text;
using Qualetro;

/// <summary>
/// The 6x6 puzzle: columns 0..5 left to right, rows 0..5 top to bottom. Index 0 is the player, who
/// alone may slide one cell past the right edge, to the exit column; a fixed obstacle never moves.
/// </summary>
public class Board {
    private static readonly int SIZE = 6;
    /// <summary>
    /// The last column the 2-long player takes inside the board; one more and it is out.
    /// </summary>
    private static readonly int CLEAR_COL = 4;

    /// <summary>
    /// Free cells a block can slide each way from where it is; only its own axis is set.
    /// </summary>
    public struct Movement {
        public int Left, Right, Up, Down;
    }

    public Block[] _blocks;

    public Board(Block[] _blocks) {
        this._blocks = _blocks;
    }

    public Block[] Blocks { get { return _blocks; } }

    /// <summary>
    /// Each index keeps its block's shape and type, so the cells alone tell configurations apart.
    /// </summary>
    public string ID {
        get {
            StringBuilder id = new StringBuilder(_blocks.Length * 2);
            foreach (Block block in _blocks) {
                id.Append((char)('0' + block.Row)).Append((char)('0' + block.Column));
            }
            return id.ToString();
        }
    }

    public static int GetClearCol() {
        return CLEAR_COL;
    }

    public bool IsCleared(int _playerCol) {
        return _playerCol > CLEAR_COL;
    }

    /// <summary>
    /// One board for every slide of any distance of any block; each has its own copy of the array.
    /// </summary>
    public List<Board> GetLegalMoves() {
        List<Board> boards = new List<Board>();
        for (int i = 0; i < _blocks.Length; ++i) {
            Movement movement = CalculateMovement(i);
            int pos = GetPos(_blocks[i]);
            for (int k = 1; k <= movement.Left + movement.Up; ++k) {
                boards.Add(new Board(_blocks.ReplaceElement(i, MoveTo(_blocks[i], pos - k))));
            }
            for (int k = 1; k <= movement.Right + movement.Down; ++k) {
                boards.Add(new Board(_blocks.ReplaceElement(i, MoveTo(_blocks[i], pos + k))));
            }
        }
        return boards;
    }

    public Movement CalculateMovement(int _index) {
        Movement movement = new Movement();
        Block block = _blocks[_index];
        if (block.BlockType == BlockType.obstacleFixed) {
            return movement;
        }

        bool[,] filled = new bool[SIZE, SIZE];
        foreach (Block other in _blocks.ExceptElement(_index)) {
            for (int k = 0; k < other.Length; ++k) {
                SetFilled(filled, other, GetPos(other) + k);
            }
        }

        int pos = GetPos(block);
        int back = 0;
        foreach (int p in Extensions.ReverseRange(pos - 1, pos)) {
            if (IsFilled(filled, block, p)) {
                break;
            }
            ++back;
        }
        int maxPos = _index == 0 ? CLEAR_COL + 1 : SIZE - block.Length;
        int forth = 0;
        while (pos + forth < maxPos && !IsFilled(filled, block, pos + forth + block.Length)) {
            ++forth;
        }

        if (block.Orientation == BlockOrientation.Orientation.Horizontal) {
            movement.Left = back;
            movement.Right = forth;
        } else {
            movement.Up = back;
            movement.Down = forth;
        }
        return movement;
    }

    /// <summary>
    /// Puts the block at that column (horizontal) or row (vertical), as a new value in the array.
    /// </summary>
    public Block AddNewValue(int _index, int _value) {
        _blocks[_index] = MoveTo(_blocks[_index], _value);
        return _blocks[_index];
    }

    public Block SetExitValue() {
        return AddNewValue(0, CLEAR_COL + 1);
    }

    private static bool IsHorizontal(Block _block) {
        return _block.Orientation == BlockOrientation.Orientation.Horizontal;
    }

    /// <summary>
    /// The block's place along its own axis.
    /// </summary>
    private static int GetPos(Block _block) {
        return IsHorizontal(_block) ? _block.Column : _block.Row;
    }

    private static Block MoveTo(Block _block, int _pos) {
        return IsHorizontal(_block)
            ? new Block(_block.Orientation, _block.BlockType, _block.Row, _pos, _block.Length)
            : new Block(_block.Orientation, _block.BlockType, _pos, _block.Column, _block.Length);
    }

    /// <summary>
    /// Cells past the board (where the player stands at the exit) are never filled.
    /// </summary>
    private static void SetFilled(bool[,] _filled, Block _block, int _pos) {
        if (_pos < SIZE) {
            _filled[IsHorizontal(_block) ? _block.Row : _pos, IsHorizontal(_block) ? _pos : _block.Column] = true;
        }
    }

    private static bool IsFilled(bool[,] _filled, Block _block, int _pos) {
        return _pos < SIZE && _filled[IsHorizontal(_block) ? _block.Row : _pos, IsHorizontal(_block) ? _pos : _block.Column];
    }
}
